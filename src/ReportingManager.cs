/*
 * Finds report plugin types, builds each one with its parameterless constructor, and registers it
 * by its info Guid once Initialize succeeds. InitializePackage first scans without an assembly,
 * then scans each matching DLL in the base path, passing along an optional XML file of the same
 * base name. Each newly registered plugin merges its resources into the main window. The registry
 * is static, so every instance shares it. The remaining methods look plugins up by Guid and return
 * null when none is found.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elravo.Reporting.Shared.ViewModels;
using Elravo.Utils;
using Elravo.Utils.Manifests;
using Elravo.Utils.StaticUtils;
using Qml = Elravo.Utils.Qml;

namespace Elravo.Reporting.Shared
{
    ///<summary>
    ///The ReportingManager handles all Reports available
    ///</summary>
    public class ReportingManager : Utils.Bootstrapping.IPackageHandle
    {
        public static readonly Guid ExportProGuid = new Guid("240ED7C2-07AD-4B9C-8C4C-C1EE058C42D1");

        /// <summary>
        /// Keyed by the Guid from each plugin's GetInfo; a later plugin with the same Guid replaces
        /// the earlier one.
        /// </summary>
        static readonly Dictionary<Guid,IReportingPluginHandle> sPlugins         = new Dictionary<Guid, IReportingPluginHandle>();
        
        /// <summary>
        /// Each constructor call overwrites this, so it holds the most recently created manager.
        /// </summary>
        public static ReportingManager Instance { get; set; }

        // constructor
        public ReportingManager()
        {
            Instance = this;
        }

        /// <summary>
        /// A null assembly selects the overload without an assembly argument, which
        /// InitializePackage uses for built-in reports. Any exception while building, initializing,
        /// describing or merging a plugin is logged and that type is skipped. If MergeResources
        /// throws, the plugin stays registered because it was added first.
        /// </summary>
        static void AnalyseAssembly(System.Reflection.Assembly aAssembly, Qml.QmlDocument configFileDoc)
        {
            var pluginList = (aAssembly == null) ? ReflectUtils.FindTypesDerivedFromClass<IReportingPluginHandle>() : ReflectUtils.FindTypesDerivedFromClass<IReportingPluginHandle>(aAssembly);

            foreach (Type pluginType in pluginList)
            {
                try
                {
                    // With no parameterless constructor, GetConstructor returns null and Invoke
                    // throws, which the catch logs.
                    IReportingPluginHandle reportPlugin = pluginType.GetConstructor(Type.EmptyTypes).Invoke(null) as IReportingPluginHandle;
                    if (reportPlugin == null) continue;

                    // A plugin whose Initialize returns false is neither registered nor logged.
                    if (reportPlugin.Initialize())
                    {
                        var pluginInfo = reportPlugin.GetInfo();

                        sPlugins[pluginInfo.Guid] = reportPlugin;

                        ApplicationManifest.Instance.Logger.Info("Added plugin '{0}'", pluginInfo.Techname);

                        // directly merge the resources into the application
                        // IMPORTANT: do this only after registering the plugin
                        reportPlugin.MergeResources(Application.Current.MainWindow.Resources);
                    }
                }
                catch (Exception e)
                {
                    ApplicationManifest.GetLogger().DumpException(e, $"Failed to add plugin '{pluginType}'");
                }
            }
        }

        // bootstrapping
        public int InitializePackage()
        {
            var manifestInstance = ApplicationManifest.Instance;
            manifestInstance.Logger.Info("Initializing Reporting");

            // load default reports
            AnalyseAssembly(null, null);
        

            // look for external report files
            var dir                 = new System.IO.DirectoryInfo(manifestInstance.BasePath);
            // Matches names such as "Foo.ReportingPlugin.dll" directly in the base folder, without
            // subfolders.
            var pluginFileInfoList  = dir.GetFiles("*.ReportingPlugin.dll");

            // load plugin xml and assembly
            foreach (var fileInfo in pluginFileInfoList)
            {
                // load the plugin assembly
                manifestInstance.Logger.Info("  Loading reporting plugin assembly: {0}", fileInfo.FullName);

                // Nothing here catches a load failure, so one unloadable file ends
                // InitializePackage before any later files are scanned.
                var assembly        = System.Reflection.Assembly.LoadFile(fileInfo.FullName);

                // find and load the config file (optional)
                var configFilename  = FileUtils.GetPath(fileInfo.FullName) + FileUtils.GetBasename(fileInfo.FullName) + ".xml";
                Qml.QmlDocument configDoc = null;

                if (System.IO.File.Exists(configFilename))
                {
                    configDoc = Qml.QmlDocument.CreateFromFile(configFilename);
                }

                AnalyseAssembly(assembly, configDoc);
            }
            return 0;
        }

        public int DeinitializePackage()
        {
            // Plugins stay in the registry afterwards; the dictionary is not cleared.
            foreach (var reportPlugin in sPlugins.Values)
            {
                reportPlugin.Deinitialize();
            }
            return 0;
        }

        public List<ReportPluginInfo> ProviderList { get { return GetPluginList(); } }

        /// <summary>
        /// Builds a new list on every call, so callers may change it without touching the registry.
        /// </summary>
        public List<ReportPluginInfo> GetPluginList()
        {
            List<ReportPluginInfo> pluginList = new List<ReportPluginInfo>();
            foreach (IReportingPluginHandle pluginHandle in sPlugins.Values)
            {
                pluginList.Add(pluginHandle.GetInfo());
            }

            pluginList.Sort(ComparePlugins);
            return pluginList;
        }

        public bool HasPlugin(Guid aReportGuid)
        {
            return sPlugins.ContainsKey(aReportGuid);
        }

        /// <summary>
        /// Sorts by SortOrder, then by Guid so equal orders still come out in a fixed sequence. For
        /// example, SortOrder 1 comes before 2, and two entries with order 3 are ranked by
        /// comparing their Guids. A null on either side returns -1.
        /// </summary>
        private int ComparePlugins(ReportPluginInfo aObj1, ReportPluginInfo aObj2)
        {
            if (aObj1 == null || aObj2 == null)
            {
                return -1;
            }

            var result = aObj1.SortOrder.CompareTo(aObj2.SortOrder);

            if (result == 0)
            {
                result = aObj1.Guid.CompareTo(aObj2.Guid);
            }

            return result;
        }

        public IReport CreateReport(Guid aProviderGuid, IReportSettingsModel aReportConfiguration)
        {
            IReportingPluginHandle plugin;

            IReport report = null;

            if (sPlugins.TryGetValue(aProviderGuid, out plugin))
            {
                report = plugin.CreateReporter(aReportConfiguration);
            }

            return report;
        }

        public void MergeResources(ResourceDictionary aResourceDictionary)
        {
            foreach (IReportingPluginHandle reportingHandle in sPlugins.Values)
            {
                reportingHandle.MergeResources(aResourceDictionary);
            }
        }

        /// <summary>
        /// Handle is set so the view model can reach the plugin that created it.
        /// </summary>
        public ReportSettingsViewModel CreateProjectSettingsViewModel(Guid aReportGuid)
        {
            IReportingPluginHandle plugin;

            if (sPlugins.TryGetValue(aReportGuid, out plugin))
            {
                var viewModel = plugin.CreateReportSettingsViewModel();
                viewModel.Handle = plugin;
                return viewModel;
            }
            return null;
        }

        public void ResetSettings()
        {
            // Clears the static cached selection before each plugin resets its own settings.
            ReportSettingsViewModel.ClearCachedSelection();

            foreach (var plugin in sPlugins.Values)
            {
                plugin.ResetSettings();
            }
        }
    }
}
