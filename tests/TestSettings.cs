using Elravo.Utils.Qml;

namespace Elravo.Reporting.Shared.Tests
{
  /// <summary>
  /// A plugin's settings class as a plugin would write it.
  /// </summary>
  public class TestSettings : ReportSettingsModel
  {
    public override AssetDependencyModes AssetDependencyMode => AssetDependencyModes.None;

    /// <summary>
    /// An ExportSettings element built as ReportSettingsViewModel builds it for a preset.
    /// </summary>
    public static QmlDocument Preset(string aType, string aFilename)
    {
      var qml = new QmlDocument("ExportSettings", "Type", aType);
      new TestSettings {Filename = aFilename}.AddToQml(qml.RootNode);
      return qml;
    }
  }
}
