using System.Collections.Generic;

namespace ZalnoVia.SSIS
{
    public class ColumnConversionConfigList
               : List<ColumnConversionConfig>
    {
        /// <summary>
        /// Find a column configuration based on the column name.
        /// Returns NULL if there is no matching column.
        /// </summary>
        /// <param name="columnName">Column name</param>
        /// <returns>Returns the matching ColumnConversionConfig object.</returns>
        public ColumnConversionConfig FindColumnConfigByName(string columnName)
        {
            ColumnConversionConfig resultConfig = null;

            // The loop never stops early, so when several settings share a name the last one in
            // the list is returned. An empty list returns null. Names are compared with the string
            // equality operator, which is ordinal and case-sensitive, and a null name matches a
            // setting whose name is null.
            foreach (ColumnConversionConfig conversionConfig in this)
            {
                // Compare the name to the expected column values.
                if (conversionConfig.ColumnName == columnName)
                {
                    resultConfig = conversionConfig;
                }
            }

            return resultConfig;
        }


        /// <summary>
        /// Find a column configuration based on the Input Lineage ID.
        /// Returns NULL if there is no matching column.
        /// </summary>
        /// <param name="inLineageID">Input Lineage ID</param>
        /// <returns>Returns the matching ColumnConversionConfig object.</returns>
        public ColumnConversionConfig FindColumnConfigByInLineageID(int inLineageID)
        {
            ColumnConversionConfig resultConfig = null;

            // The scan runs to the end of the list, so with duplicate input lineage IDs the last
            // match wins. With no match, the null from above is returned.
            foreach (ColumnConversionConfig conversionConfig in this)
            {
                // Compare the input lineage ID to the expected value.
                if (conversionConfig.InLineageID == inLineageID)
                {
                    resultConfig = conversionConfig;
                }
            }

            return resultConfig;
        }


        /// <summary>
        /// Find a column configuration based on the Output Lineage ID.
        /// Returns NULL if there is no matching column.
        /// </summary>
        /// <param name="outLineageID">Output Lineage ID</param>
        /// <returns>Returns the matching ColumnConversionConfig object.</returns>
        public ColumnConversionConfig FindColumnConfigByOutLineageID(int outLineageID)
        {
            ColumnConversionConfig resultConfig = null;

            // The full scan means the last setting with this output lineage ID is returned, or
            // null if none has it.
            foreach (ColumnConversionConfig conversionConfig in this)
            {
                // Compare the output lineage ID to the expected value.
                if (conversionConfig.OutLineageID == outLineageID)
                {
                    resultConfig = conversionConfig;
                }
            }

            return resultConfig;
        }


        /// <summary>
        /// Find a column configuration based on the Error Lineage ID.
        /// Returns NULL if there is no matching column.
        /// </summary>
        /// <param name="errorLineageID">Error Lineage ID</param>
        /// <returns>Returns the matching ColumnConversionConfig object.</returns>
        public ColumnConversionConfig FindColumnConfigByErrorLineageID(int errorLineageID)
        {
            ColumnConversionConfig resultConfig = null;

            // The full scan means the last setting with this error lineage ID is returned, or null
            // if none has it.
            foreach (ColumnConversionConfig conversionConfig in this)
            {
                // Compare the error lineage ID to the expected value.
                if (conversionConfig.ErrorLineageID == errorLineageID)
                {
                    resultConfig = conversionConfig;
                }
            }

            return resultConfig;
        }


        public override bool Equals(object obj)
        {
            // If we were given nothing then we can't equate.
            if (obj == null)
            {
                return false;
            }

            // An object of any other type becomes null through the as cast, so the typed overload
            // returns false for it.
            return Equals(obj as ColumnConversionConfigList);
        }

        /// <summary>
        /// Equal references are not checked first, but a list still compares equal to itself
        /// because every name finds a matching setting in the same list.
        /// </summary>
        public bool Equals(ColumnConversionConfigList otherList)
        {
            // If we were given nothing then we can't equate.
            if (otherList == null)
            {
                return false;
            }

            // Start with the count: if they are the same, then we continue,
            // otherwise we know they are not equal.
            if (otherList.Count != Count)
            {
                return false;
            }
            else
            {
                // Since we are going to look for a one-to-one match, we could
                // shortcut by keeping a counter and iterating through to that
                // counter value. But since the lists are going to be short, we
                // will iterate through them all just to keep this simple.
                foreach (ColumnConversionConfig thisConversionConfig in this)
                {
                    // Settings are paired by column name rather than by position, so two lists
                    // holding the same settings in a different order compare equal. If the other
                    // list has several settings with this name, only the last one is compared.
                    ColumnConversionConfig otherConversionConfig =
                        otherList.FindColumnConfigByName(thisConversionConfig.ColumnName);

                    // If we didn't find a matching config, then they are not the same.
                    if (otherConversionConfig == null)
                    {
                        return false;
                    }

                    // Compare each component of the ColumnConversionConfig.
                    // If we find any that are different, then we are done.
                    if ( (otherConversionConfig.InLineageID        != thisConversionConfig.InLineageID)        ||
                         (otherConversionConfig.InDataType         != thisConversionConfig.InDataType)         ||
                         (otherConversionConfig.InLength           != thisConversionConfig.InLength)           ||
                         (otherConversionConfig.InCodePage         != thisConversionConfig.InCodePage)         ||
                         (otherConversionConfig.InPrecision        != thisConversionConfig.InPrecision)        ||
                         (otherConversionConfig.InScale            != thisConversionConfig.InScale)            ||
                         (otherConversionConfig.OutLineageID       != thisConversionConfig.OutLineageID)       ||
                         (otherConversionConfig.OutDataType        != thisConversionConfig.OutDataType)        ||
                         (otherConversionConfig.OutLength          != thisConversionConfig.OutLength)          ||
                         (otherConversionConfig.OutCodePage        != thisConversionConfig.OutCodePage)        ||
                         (otherConversionConfig.OutPrecision       != thisConversionConfig.OutPrecision)       ||
                         (otherConversionConfig.OutScale           != thisConversionConfig.OutScale)           ||
                         (otherConversionConfig.ErrorLineageID     != thisConversionConfig.ErrorLineageID)     ||
                         (otherConversionConfig.ErrorRowDisposition != thisConversionConfig.ErrorRowDisposition) ||
                         (otherConversionConfig.TruncationRowDisposition != thisConversionConfig.TruncationRowDisposition) )
                    {
                        return false;
                    }
                }

                // When we get here, then we have a list with all the same properties, so return equal!
                return true;
            }
        }


        public override int GetHashCode()
        {
            // Equal lists hold as many configs, whatever their order.
            return Count;
        }
    }
}
