/*
 * Declares the base contract for report settings: an export file path tagged with property id 1
 * and a schema accessor, under interface id 90.
 */
using Elravo.ModelFramework.Schema;

namespace Elravo.Reporting.Shared
{
    /// <summary>
    /// The base interface for all report settings models.
    /// </summary>
    [InterfaceId(90)]
    public interface ICReportSettingsModel
    {
        /// <summary>
        /// The output path and filename of the report after export
        /// </summary>
        [PropertyId(1)]
        string Filename {get; set;}

        IInterfaceSchema ReportSettingsModelInterfaceSchema { get; }
    }
}
