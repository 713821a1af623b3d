/*
 * Declares a cancellable export job that returns success from Execute, reports progress through a
 * segment, and carries its plugin handle and a configuration node.
 */
using Elravo.ModelFramework.Utils;
using Elravo.Utils.Qml;

namespace Elravo.Reporting.Shared
{
    /// <summary>
    /// Report Worker are sharable among all reports because we need a common worker result.
    /// </summary>
    public interface IReportWorker
    {
        bool Execute();
        void Cancel();

        ProgressSegment Progress { get; set; }

        IReportingPluginHandle ReportHandle { get; set; }

        QmlElementNode Configuration { get; set; }
    }
}
