/*
 * Wraps an SSIS pipeline component's metadata and keeps three lists of its inputs, outputs and
 * custom properties in step with it. A subclass supplies these lists. The lists are filled lazily
 * from the component's collections the first time they are needed: inputs and outputs together in
 * one load, custom properties in another. Nothing in this class resets the loaded flags, so the
 * lists are never refilled. Validate and ReinitializeMetaData work through inputs, then outputs,
 * then custom properties; any exception is swallowed and only breaks into an attached debugger.
 * Each nested list checks its items against a subclass-supplied set of expected names and reports
 * problems through the component's FireError. The input and output lists repair the component by
 * deleting unexpected items and creating missing ones. The custom property list only deletes and
 * then hands over to SaveToMetaData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace ZalnoVia.SSIS
{
    /// <summary>
    /// Base class for a component wrapper; a subclass passes in its own concrete InputList,
    /// OutputList and CustomPropertyList, each bound to the same component metadata.
    /// </summary>
    public abstract class DTSComponentMetaData
    {
        private IDTSComponentMetaData100 _componentMetaData = null;
        /// <summary>
        /// Set once the first load attempt has run, so one flag covers both the input and output
        /// lists.
        /// </summary>
        private bool _ioLoaded = false;
        private InputList _inputs;
        private OutputList _outputs;
        /// <summary>
        /// Tracked apart from _ioLoaded, so reading CustomProperties does not trigger an
        /// input/output load and the reverse.
        /// </summary>
        private bool _customPropertiesLoaded = false;
        private CustomPropertyList _customProperties;

        #region Constructor
        /// <summary>
        /// Only the component metadata is checked for null; the three lists are stored as given and
        /// are first used when a property, Validate or ReinitializeMetaData triggers a load.
        /// </summary>
        internal DTSComponentMetaData(IDTSComponentMetaData100 componentMetaData,
            InputList childInputList, OutputList childOutputList, CustomPropertyList childCustomPropertyList)
        {
            if (componentMetaData == null)
            {
                throw new ArgumentNullException("componentMetaData");
            }
            // store the component meta data instance
            _componentMetaData = componentMetaData;
            _inputs = childInputList;
            _outputs = childOutputList;
            _customProperties = childCustomPropertyList;
        }
#endregion

        #region Public properties
        /// <summary>
        /// Each read goes through LoadIOFromMetaData, so the first read fills both this list and
        /// Outputs from the component's InputCollection and OutputCollection.
        /// </summary>
        public virtual InputList Inputs
        {
            get
            {
                this.LoadIOFromMetaData();
                return _inputs;
            }
        }

        public virtual OutputList Outputs
        {
            get
            {
                this.LoadIOFromMetaData();
                return _outputs;
            }
        }

        /// <summary>
        /// Protected, so only subclasses can reach the custom property list; the first read fills
        /// it from the component's CustomPropertyCollection.
        /// </summary>
        protected virtual CustomPropertyList CustomProperties
        {
            get
            {
                this.LoadCustomPropertiesFromMetaData();
                return _customProperties;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The status starts as VS_ISVALID and each later check runs only while it is still valid,
        /// so the first list that reports a problem decides the result.
        /// </summary>
        public virtual DTSValidationStatus Validate()
        {
            DTSValidationStatus currentStatus = DTSValidationStatus.VS_ISVALID;
            // If loading or input validation throws, the catch leaves currentStatus at its last
            // value; an exception before any assignment therefore still yields VS_ISVALID.
            try
            {
                this.LoadIOFromMetaData();
                if (currentStatus == DTSValidationStatus.VS_ISVALID)
                {
                    currentStatus = _inputs.Validate();
                }
                if (currentStatus == DTSValidationStatus.VS_ISVALID)
                {
                    currentStatus = _outputs.Validate();
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            // The custom property list is loaded even when the status is already invalid; only its
            // Validate call is skipped.
            try
            {
                this.LoadCustomPropertiesFromMetaData();
                if (currentStatus == DTSValidationStatus.VS_ISVALID)
                {
                    currentStatus = _customProperties.Validate();
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            return currentStatus;
        }

        /// <summary>
        /// Inputs and outputs share one try block, so an exception while reinitializing inputs
        /// skips the outputs step; custom properties run in their own block either way.
        /// </summary>
        public virtual void ReinitializeMetaData()
        {
            // delete invalid input columns
            try
            {
                this.LoadIOFromMetaData();
                _inputs.ReinitializeMetaData();
                _outputs.ReinitializeMetaData();
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            // Runs even if the input/output step failed, because that step's exceptions are caught
            // above.
            try
            {
                this.LoadCustomPropertiesFromMetaData();
                _customProperties.ReinitializeMetaData();
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Raises an error on the component with error code 0, the component's name as
        /// subcomponent, no help file and help context 0; the cancel flag the runtime returns is
        /// ignored.
        /// </summary>
        public void FireError(string errorMessage)
        {
            bool cancel = false;
            _componentMetaData.FireError(
                0,
                _componentMetaData.Name, errorMessage, "", 0, out cancel);
        }

        /// <summary>
        /// Same arguments as FireError, but raised as a warning, which has no cancel flag.
        /// </summary>
        public void FireWarning(string warningMessage)
        {
            _componentMetaData.FireWarning(
                0,
                _componentMetaData.Name, warningMessage, "", 0);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Clears both lists before copying from the component, so any items a subclass placed in
        /// them before the first load are dropped.
        /// </summary>
        private void LoadIOFromMetaData()
        {
            // if the inputs were already retrieved do not retrieve them again
            if (!_ioLoaded)
            {
                // If a loop throws partway, the lists keep the items added so far, and the flag
                // below is still set, so later calls do not retry the load.
                try
                {
                    _inputs.Clear();
                    foreach (IDTSInput100 input in _componentMetaData.InputCollection)
                    {
                        _inputs.Add(input);
                    }
                    _outputs.Clear();
                    foreach (IDTSOutput100 output in _componentMetaData.OutputCollection)
                    {
                        _outputs.Add(output);
                    }
                }
                catch
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }
                // the input properties were loaded from MetaData
                _ioLoaded = true;
            }
        }

        /// <summary>
        /// Same one-time load as LoadIOFromMetaData, applied to the component's
        /// CustomPropertyCollection.
        /// </summary>
        private void LoadCustomPropertiesFromMetaData()
        {
            // if the custom properties were already retrieved do not retrieve them again
            if (!_customPropertiesLoaded)
            {
                try
                {
                    _customProperties.Clear();
                    foreach (IDTSCustomProperty100 customProperty in _componentMetaData.CustomPropertyCollection)
                    {
                        _customProperties.Add(customProperty);
                    }
                }
                catch
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }
                // the custom properties were loaded from MetaData
                _customPropertiesLoaded = true;
            }
        }
        #endregion

        #region InputList class
        /// <summary>
        /// List of the component's inputs that a subclass extends with its expected input names;
        /// its lookups, validation and repair all match inputs by name.
        /// </summary>
        public abstract class InputList : List<IDTSInput100>
        {
            /// <summary>
            /// The same component metadata as the outer class; new inputs are created in its
            /// InputCollection and unexpected ones are removed from it.
            /// </summary>
            private IDTSComponentMetaData100 _componentMetaData;

            /// <summary>
            /// Names the component must have exactly one input for, once each; Validate and
            /// ReinitializeMetaData both measure the list against this array.
            /// </summary>
            public abstract string[] ExpectedInputNames { get; }

            public InputList(IDTSComponentMetaData100 componentMetaData)
            {
                _componentMetaData = componentMetaData;
            }

            #region Public methods
            /// <summary>
            /// Linear search with case-sensitive string equality; returns the first input of that
            /// name, or null when none matches.
            /// </summary>
            public IDTSInput100 this[string name]
            {
                get
                {
                    // find the input
                    foreach (IDTSInput100 input in this)
                    {
                        if (input.Name == name)
                        {
                            return input;
                        }
                    }
                    return null;
                }
            }

            public bool Contains(string name)
            {
                // find the input
                foreach (IDTSInput100 input in this)
                {
                    if (input.Name == name)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Creates the input only when no input in this list has the name; it returns null for
            /// a duplicate name. The inner this.Add(input) passes an IDTSInput100 and so resolves
            /// to List.Add, not back to this method.
            /// </summary>
            public IDTSInput100 Add(string name)
            {
                // if this input doesn't exist - create and append it
                if (!Contains(name))
                {
                    //  Add the input to the components Input Collection
                    IDTSInput100 input = _componentMetaData.InputCollection.New();
                    // Set the input friendly name 
                    input.Name = name;
                    // add the new input to the list
                    this.Add(input);
                    return input;
                }
                return null;
            }
            
            /// <summary>
            /// The count is taken from the component's InputCollection, but the names are looked up
            /// in this list. For example, with expected names A and B and inputs named A and C, the
            /// counts match (2 = 2) but B is not found, so the result is VS_NEEDSNEWMETADATA.
            /// </summary>
            public virtual DTSValidationStatus Validate()
            {
                if (_componentMetaData.InputCollection.Count != ExpectedInputNames.Length)
                {
                    FireError("The component expected " + ExpectedInputNames.Length.ToString() +
                        " inputs, but " + _componentMetaData.InputCollection.Count.ToString() + " have been defined.");
                    return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                }
                // Duplicates can pass the count check: inputs A and A against expected A and B
                // give 2 = 2, and the error comes only when B is not found.
                foreach (string expectedInputName in ExpectedInputNames)
                {
                    if (this[expectedInputName] == null)
                    {
                        FireError("The expected input '" + expectedInputName + "' does not exist.");
                        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                    }
                }
                return DTSValidationStatus.VS_ISVALID;
            }
            
            /// <summary>
            /// Deletes every input that is not the first one bearing an expected name, then creates
            /// any expected input that is still absent, then drops invalid input columns.
            /// </summary>
            public virtual void ReinitializeMetaData()
            {
                // IDs are collected first and removed afterwards, because removing items from this
                // list while the foreach runs over it would throw.
                List<int> deletedInputIDList = new List<int>();
                // find all unexpected inputs
                foreach (IDTSInput100 input in this)
                {
                    bool isExpected = false;
                    foreach (string expectedInputName in ExpectedInputNames)
                    {
                        // An input is kept only if its name matches an expected name exactly,
                        // including case, and it is the first input of that name.
                        if (input.Name == expectedInputName && this[expectedInputName] == input)
                        {
                            isExpected = true;
                            break;
                        }
                    }
                    // Example: inputs A (ID 5), A (ID 7) and X (ID 9) with expected names A and B.
                    // ID 7 is a second A and ID 9 is not expected, so both are queued. After
                    // deletion, the loop below adds B.
                    if (!isExpected)
                    {
                        deletedInputIDList.Add(input.ID);
                    }
                }
                // delete the unexpected inputs
                foreach (int deletedInputID in deletedInputIDList)
                {
                    // Removal is by ID, from the component collection and from this list.
                    _componentMetaData.InputCollection.RemoveObjectByID(deletedInputID);
                    // Keeping this list in step means the missing-name scan below sees only the
                    // surviving inputs.
                    this.RemoveAll(input => input.ID == deletedInputID);
                }
                // find any expected inputs not created (maybe corrupted)
                foreach (string expectedInputName in ExpectedInputNames)
                {
                    bool existing = false;
                    foreach (IDTSInput100 input in this)
                    {
                        if (input.Name == expectedInputName)
                        {
                            existing = true;
                            break;
                        }
                    }
                    if (!existing)
                    {
                        // Calls Add(string), which creates the input in the component's
                        // InputCollection and appends it here.
                        Add(expectedInputName);
                    }
                }
                // delete all columns that are invalid - these are columns that are flagged invalid because
                //  the component requested these columns but the outside world (perhaps the source or 
                //  data conversion components) removed some columns prior to package execution because
                //  they weren't required.
                try
                {
                    // Runs after the inputs are repaired; a failure here is caught on its own and
                    // does not undo the deletions or additions above.
                    if (!_componentMetaData.AreInputColumnsValid)
                    {
                        _componentMetaData.RemoveInvalidInputColumns();
                    }
                }
                catch
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }
            }

            /// <summary>
            /// Same as the outer FireError, but bound to this list's copy of the component
            /// metadata.
            /// </summary>
            public void FireError(string errorMessage)
            {
                bool cancel = false;
                _componentMetaData.FireError(
                    0,
                    _componentMetaData.Name, errorMessage, "", 0, out cancel);
            }

            public void FireWarning(string warningMessage)
            {
                _componentMetaData.FireWarning(
                    0,
                    _componentMetaData.Name, warningMessage, "", 0);
            }
            #endregion
        }
        #endregion

        #region OutputList class
        /// <summary>
        /// Output counterpart of InputList, with the same name lookup, validation and repair rules
        /// applied to the component's OutputCollection.
        /// </summary>
        public abstract class OutputList : List<IDTSOutput100>
        {
            private IDTSComponentMetaData100 _componentMetaData;

            /// <summary>
            /// Names of the outputs the component must have, each exactly once; checked by Validate
            /// and enforced by ReinitializeMetaData.
            /// </summary>
            public abstract string[] ExpectedOutputNames { get; }

            public OutputList(IDTSComponentMetaData100 componentMetaData)
            {
                _componentMetaData = componentMetaData;
            }

            #region Public methods
            public IDTSOutput100 this[string name]
            {
                get
                {
                    // find the output
                    foreach (IDTSOutput100 output in this)
                    {
                        if (output.Name == name)
                        {
                            return output;
                        }
                    }
                    return null;
                }
            }

            public bool Contains(string name)
            {
                // find the output
                foreach (IDTSOutput100 output in this)
                {
                    if (output.Name == name)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the new output, or null if this list already holds one with that name; the
            /// inner this.Add(output) resolves to List.Add.
            /// </summary>
            public IDTSOutput100 Add(string name)
            {
                // if this output doesn't exist - create and append it
                if (!Contains(name))
                {
                    //  Add the output to the components Output Collection
                    IDTSOutput100 output = _componentMetaData.OutputCollection.New();
                    // Set the output friendly name 
                    output.Name = name;
                    // add the new output to the list
                    this.Add(output);
                    return output;
                }
                return null;
            }
            
            /// <summary>
            /// As with inputs, the count comes from the component's OutputCollection while the
            /// names are looked up in this list, so two outputs with the same expected name can
            /// pass the count check.
            /// </summary>
            public virtual DTSValidationStatus Validate()
            {
                if (_componentMetaData.OutputCollection.Count != ExpectedOutputNames.Length)
                {
                    FireError("The component expected " + ExpectedOutputNames.Length.ToString() +
                        " outputs, but " + _componentMetaData.OutputCollection.Count.ToString() + " have been defined.");
                    return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                }
                foreach (string expectedOutputName in ExpectedOutputNames)
                {
                    if (this[expectedOutputName] == null)
                    {
                        FireError("The expected output '" + expectedOutputName + "' does not exist.");
                        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                    }
                }
                return DTSValidationStatus.VS_ISVALID;
            }
            
            /// <summary>
            /// Same three stages as InputList.ReinitializeMetaData minus the invalid-column
            /// cleanup: queue unexpected or duplicate outputs, remove them by ID, then create any
            /// expected output still missing.
            /// </summary>
            public virtual void ReinitializeMetaData()
            {
                List<int> deletedOutputIDList = new List<int>();
                // find all unexpected outputs
                foreach (IDTSOutput100 output in this)
                {
                    bool isExpected = false;
                    foreach (string expectedOutputName in ExpectedOutputNames)
                    {
                        // The identity test keeps only the first output of an expected name; a
                        // later output with the same name is queued for deletion.
                        if (output.Name == expectedOutputName && this[expectedOutputName] == output)
                        {
                            isExpected = true;
                            break;
                        }
                    }
                    if (!isExpected)
                    {
                        deletedOutputIDList.Add(output.ID);
                    }
                }
                // delete the unexpected outputs
                foreach (int deletedOutputID in deletedOutputIDList)
                {
                    // Removal is by ID, from the component collection and from this list.
                    _componentMetaData.OutputCollection.RemoveObjectByID(deletedOutputID);
                    // Removing from this list too keeps the missing-name scan below from counting
                    // a deleted output as present.
                    this.RemoveAll(output => output.ID == deletedOutputID);
                }
                // find any expected outputs not created (maybe corrupted)
                foreach (string expectedOutputName in ExpectedOutputNames)
                {
                    bool existing = false;
                    foreach (IDTSOutput100 output in this)
                    {
                        if (output.Name == expectedOutputName)
                        {
                            existing = true;
                            break;
                        }
                    }
                    if (!existing)
                    {
                        // Goes through Add(string), which creates the output in the component and
                        // appends it to this list.
                        Add(expectedOutputName);
                    }
                }
            }

            public void FireError(string errorMessage)
            {
                bool cancel = false;
                _componentMetaData.FireError(
                    0,
                    _componentMetaData.Name, errorMessage, "", 0, out cancel);
            }

            public void FireWarning(string warningMessage)
            {
                _componentMetaData.FireWarning(
                    0,
                    _componentMetaData.Name, warningMessage, "", 0);
            }
            #endregion
        }
        #endregion

        #region CustomPropertyList class
        /// <summary>
        /// List of the component's custom properties; a subclass names the expected properties and
        /// decides how their values are written back through SaveToMetaData.
        /// </summary>
        public abstract class CustomPropertyList : List<IDTSCustomProperty100>
        {
            /// <summary>
            /// Property name exempt from the cleanup in ReinitializeMetaData, so a property with
            /// this name is never deleted.
            /// </summary>
            private const string USERCOMPONENTTYPENAME = "UserComponentTypeName";

            private IDTSComponentMetaData100 _componentMetaData;

            /// <summary>
            /// Names of the custom properties to keep; any other property except the exempt one is
            /// removed by ReinitializeMetaData.
            /// </summary>
            public abstract string[] ExpectedCustomPropertyNames { get; }

            /// <summary>
            /// Called at the end of ReinitializeMetaData, after unexpected properties have been
            /// removed from the component.
            /// </summary>
            public abstract void SaveToMetaData();

            public CustomPropertyList(IDTSComponentMetaData100 componentMetaData)
            {
                _componentMetaData = componentMetaData;
            }

            #region Public methods
            public IDTSCustomProperty100 this[string name]
            {
                get
                {
                    // find the customProperty
                    foreach (IDTSCustomProperty100 customProperty in this)
                    {
                        if (customProperty.Name == name)
                        {
                            return customProperty;
                        }
                    }
                    return null;
                }
            }

            public bool Contains(string name)
            {
                // find the customProperty
                foreach (IDTSCustomProperty100 customProperty in this)
                {
                    if (customProperty.Name == name)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Creates the property in the component's CustomPropertyCollection only if no property
            /// in this list has the name; returns null for a duplicate.
            /// </summary>
            public IDTSCustomProperty100 Add(string name)
            {
                // if this customProperty doesn't exist - create and append it
                if (!Contains(name))
                {
                    //  Add the customProperty to the components Custom Property Collection
                    IDTSCustomProperty100 customProperty = _componentMetaData.CustomPropertyCollection.New();
                    // Set the customProperty friendly name 
                    customProperty.Name = name;
                    // add the new customProperty to the list
                    this.Add(customProperty);
                    return customProperty;
                }
                return null;
            }
            
            /// <summary>
            /// The base version accepts any set of properties; a subclass overrides it to add real
            /// checks.
            /// </summary>
            public virtual DTSValidationStatus Validate()
            {
                return DTSValidationStatus.VS_ISVALID;
            }
            
            /// <summary>
            /// Unlike the input and output lists, this matches names only, so several properties
            /// sharing an expected name are all kept.
            /// </summary>
            public virtual void ReinitializeMetaData()
            {
                List<int> deletedCustomPropertyIDList = new List<int>();
                // find all unexpected customProperties
                foreach (IDTSCustomProperty100 customProperty in this)
                {
                    // filter out the user component type name property since it is user defined and should not be managed
                    if (customProperty.Name != USERCOMPONENTTYPENAME)
                    {
                        bool isExpected = false;
                        foreach (string expectedCustomPropertyName in ExpectedCustomPropertyNames)
                        {
                            // Case-sensitive comparison: a property named with a different case
                            // than the expected name is queued for deletion.
                            if (customProperty.Name == expectedCustomPropertyName)
                            {
                                isExpected = true;
                                break;
                            }
                        }
                        if (!isExpected)
                        {
                            deletedCustomPropertyIDList.Add(customProperty.ID);
                        }
                    }
                }
                // delete the unexpected customProperties
                foreach (int deletedCustomPropertyID in deletedCustomPropertyIDList)
                {
                    // Properties are removed from the component's collection by ID after the scan,
                    // because changing the collection during the foreach above would throw.
                    _componentMetaData.CustomPropertyCollection.RemoveObjectByID(deletedCustomPropertyID);
                }
                // Runs even when nothing was deleted, so a subclass can rewrite its property
                // values on every reinitialization.
                SaveToMetaData();
            }

            /// <summary>
            /// Reports through the component metadata given to this list, with the same fixed error
            /// code and help arguments as the outer FireError.
            /// </summary>
            public void FireError(string errorMessage)
            {
                bool cancel = false;
                _componentMetaData.FireError(
                    0,
                    _componentMetaData.Name, errorMessage, "", 0, out cancel);
            }

            public void FireWarning(string warningMessage)
            {
                _componentMetaData.FireWarning(
                    0,
                    _componentMetaData.Name, warningMessage, "", 0);
            }
            #endregion
        }
        #endregion
    }
}
