/*
 * View contract carrying export settings: the target file, style and type from Services, plus the
 * databases available for export.
 */
using System.Collections.Generic;
using Models;
using Services;

namespace Views
{
    public interface IExportResultsView : IView
    {
        string ExportFile { get; set; }
        QueryExportStyle ExportStyle { get; set; }
        QueryExportType ExportType { get; set; }
        List<Database> AvailableDatabases { get; set; }
    }
}
