/*
 * Declares the plugin lifecycle that ReportingManager drives: a plugin is registered only when
 * Initialize returns true, then it merges resources, creates reporters and settings view models,
 * resets settings, and runs Deinitialize at shutdown.
 */
using System.Windows;
using Elravo.Reporting.Shared.ViewModels;

namespace Elravo.Reporting.Shared
{
    public interface IReportingPluginHandle
    {
        bool Initialize();
        void MergeResources(ResourceDictionary aResourceDictionary);
        void Deinitialize();

        void ResetSettings();

        ReportPluginInfo GetInfo();

        IReport CreateReporter(IReportSettingsModel aReportSettings);

        ReportSettingsViewModel CreateReportSettingsViewModel();
    }
}
