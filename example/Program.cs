/*
 * An example caller of the presets store, doing what a host and a plugin do: it loads the presets
 * file, stores each NAME=FILENAME argument as a preset of one exporter type, the way
 * ReportSettingsViewModel stores one, removes each -NAME, saves, and prints that type's presets
 * with the file name read back from each.
 */
using System;
using System.Linq;
using Elravo.Utils.Qml;

namespace Elravo.Reporting.Shared.Example
{
  /// <summary>
  /// A plugin's settings, with nothing beyond the base's file name.
  /// </summary>
  public class ExampleSettings : ReportSettingsModel
  {
    public override AssetDependencyModes AssetDependencyMode => AssetDependencyModes.Files;
  }

  public static class Program
  {
    private const string ExporterType = "Example";

    public static int Main(string[] aArgs)
    {
      if (aArgs.Length == 0)
      {
        return Usage();
      }

      ExportPresetManager.LoadFromFile(aArgs[0]);
      foreach (var arg in aArgs.Skip(1))
      {
        var split = arg.IndexOf('=');
        if (split > 0)
        {
          var settings = new ExampleSettings {Filename = arg.Substring(split + 1)};
          var qml = new QmlDocument("ExportSettings", "Type", ExporterType);
          settings.AddToQml(qml.RootNode);
          ExportPresetManager.SetPreset(arg.Substring(0, split), qml.RootNode);
        }
        else if (arg.Length > 1 && arg[0] == '-')
        {
          ExportPresetManager.RemovePreset(arg.Substring(1), ExporterType);
        }
        else
        {
          return Usage();
        }
      }
      ExportPresetManager.Save();

      foreach (var name in ExportPresetManager.GetPresets(ExporterType))
      {
        var settings = new ExampleSettings();
        settings.ReadFromQml(ExportPresetManager.GetPreset(name, ExporterType));
        Console.WriteLine("{0}: {1}", name, settings.Filename);
      }
      return 0;
    }

    private static int Usage()
    {
      Console.WriteLine("usage: Elravo.Reporting.Shared.Example.exe {0} [NAME=FILENAME | -NAME]...", ExportPresetManager.PresetsFileName);
      return 1;
    }
  }
}
