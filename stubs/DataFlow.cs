// A stand-in for SSIS (SQL Server Integration Services): the host's part of a data flow with one
// component. It creates the component's metadata, attaches an upstream output with its columns
// and rows, runs the component, and opens its editor as the designer does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public class DataFlow : IDTSBufferManager100
    {
        int _lastID;

        /// <summary>Adds the component to the data flow: ProvideComponentProperties.</summary>
        public DataFlow(PipelineComponent component)
        {
            Component = component;
            Source = new IDTSOutput100(NextID) { ID = NextID(), Name = "Source Output" };
            component.ComponentMetaData = new IDTSComponentMetaData100(NextID) { Name = Attribute(component).DisplayName };
            component.BufferManager = this;
            component.ProvideComponentProperties();
        }

        public PipelineComponent Component { get; }

        public IDTSComponentMetaData100 ComponentMetaData => Component.ComponentMetaData;

        /// <summary>The upstream output whose columns and rows reach the component's input.</summary>
        public IDTSOutput100 Source { get; }

        public List<object[]> SourceRows { get; } = new List<object[]>();

        int NextID() => ++_lastID;

        static DtsPipelineComponentAttribute Attribute(PipelineComponent component) =>
            (DtsPipelineComponentAttribute)System.Attribute.GetCustomAttribute(component.GetType(), typeof(DtsPipelineComponentAttribute), false);

        public IDTSOutputColumn100 AddSourceColumn(string name, DataType dataType, int length, int precision, int scale, int codePage)
        {
            IDTSOutputColumn100 column = Source.OutputColumnCollection.New();
            column.Name = name;
            column.SetDataTypeProperties(dataType, length, precision, scale, codePage);
            return column;
        }

        /// <summary>
        /// Attaches the source to the component's input (OnInputPathAttached), and each of the
        /// component's outputs to a destination that keeps its rows.
        /// </summary>
        public void AttachSource()
        {
            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            input.Upstream = Source;
            foreach (IDTSOutput100 output in ComponentMetaData.OutputCollection)
            {
                output.IsAttached = true;
            }
            Component.OnInputPathAttached(input.ID);
        }

        /// <summary>
        /// PreExecute, PrimeOutput and ProcessInput over the source rows; gives the rows of each
        /// output by its name, or null for an output that is not attached.
        /// </summary>
        public Dictionary<string, PipelineBuffer> Run()
        {
            IDTSOutput100[] outputs = ComponentMetaData.OutputCollection.ToArray();
            PipelineBuffer[] buffers = outputs.Select(output => output.IsAttached ? new PipelineBuffer(output.OutputColumnCollection, new object[0][], false) : null).ToArray();
            Component.PreExecute();
            Component.PrimeOutput(outputs.Length, outputs.Select(output => output.ID).ToArray(), buffers);
            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            Component.ProcessInput(input.ID, new PipelineBuffer(Source.OutputColumnCollection, SourceRows, true));
            return Enumerable.Range(0, outputs.Length).ToDictionary(index => outputs[index].Name, index => buffers[index]);
        }

        public int FindColumnByLineageID(int hBufferType, int nLineageID)
        {
            IDTSOutput100 output = ComponentMetaData.OutputCollection.Concat(new[] { Source }).FirstOrDefault(candidate => candidate.Buffer == hBufferType)
                ?? throw new ArgumentException("There is no buffer " + hBufferType + ".");
            int index = output.OutputColumnCollection.ToList().FindIndex(column => column.LineageID == nLineageID);
            if (index < 0)
            {
                throw new ArgumentException("Buffer " + hBufferType + " has no column with lineage ID " + nLineageID + ".");
            }
            return index;
        }

        /// <summary>
        /// As the designer does: creates the class that the attribute's UITypeName names, then
        /// Initialize and Edit. True means the changes are kept.
        /// </summary>
        public bool Edit(IWin32Window owner)
        {
            Type uiType = Type.GetType(Attribute(Component).UITypeName, name => Assembly.Load(name.Name), null, true);
            IDtsComponentUI ui = (IDtsComponentUI)Activator.CreateInstance(uiType);
            ui.Initialize(ComponentMetaData, null);
            return ui.Edit(owner, new Variables(), new Connections());
        }
    }
}
