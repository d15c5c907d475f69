using System.Windows;
using LanvoLor.Domain;

namespace LanvoLor.ImportExport.Interfaces
{
    /// <summary>
    /// An import add-in listed by ImportSelectorWindow after the built-in import types.
    /// </summary>
    public interface IImporter
    {
        /// <summary>
        /// Imports data into the document; true when something was imported.
        /// </summary>
        bool ImportData(Window owner, GlDocument glDocument);
    }

    /// <summary>
    /// An export add-in listed by ExportSelectorWindow after the built-in export types.
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// Exports data of the document; true when something was exported.
        /// </summary>
        bool ExportData(Window owner, GlDocument glDocument);
    }
}
