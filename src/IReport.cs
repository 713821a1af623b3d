/*
 * Declares a report that holds its settings and plugin handle, and creates workers for selected
 * business models.
 */
using System.Collections.Generic;
using Elravo.ModelFramework;

namespace Elravo.Reporting.Shared
{
    public interface IReport
    {
        IReportWorker CreateReportWorker(List<BusinessModel> aSelectedModels);

        IReportingPluginHandle ReportHandle {set; get;}
        IReportSettingsModel ReportSettingsModel { get; }
    }
}
