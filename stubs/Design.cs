// A stand-in for SSIS (SQL Server Integration Services): the interface through which the designer
// opens a component's editor.
using System;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Pipeline.Design
{
    public interface IDtsComponentUI
    {
        void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider);

        /// <summary>True when the changes made in the editor are kept.</summary>
        bool Edit(IWin32Window parentWindow, Variables variables, Connections connections);

        void New(IWin32Window parentWindow);

        void Delete(IWin32Window parentWindow);

        void Help(IWin32Window parentWindow);
    }
}
