using System;
using System.IO;
using Elravo.Tools.StaticUtils;
using Xunit;

// ExportPresetManager is static, so no two tests may use it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elravo.Reporting.Shared.Tests
{
  public class ExportPresetManagerTests : IDisposable
  {
    private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    private string PresetsFile => Path.Combine(mFolder, ExportPresetManager.PresetsFileName);

    public ExportPresetManagerTests()
    {
      Directory.CreateDirectory(mFolder);
    }

    public void Dispose()
    {
      Directory.Delete(mFolder, true);
    }

    [Fact]
    public void StoredPresetsComeBackFromTheFile()
    {
      ExportPresetManager.LoadFromFile(PresetsFile);
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "weekly.pdf"));
      ExportPresetManager.SetPreset("Daily", TestSettings.Preset("Pdf", "daily.pdf"));
      ExportPresetManager.SetPreset("Sheet", TestSettings.Preset("Csv", "sheet.csv"));
      ExportPresetManager.Save();

      ExportPresetManager.LoadFromFile(PresetsFile);

      Assert.Equal(new[] {"Daily", "Weekly"}, ExportPresetManager.GetPresets("Pdf"));
      Assert.Equal(new[] {"Daily", "Sheet", "Weekly"}, ExportPresetManager.GetPresets());
      var preset = ExportPresetManager.GetPreset("Weekly", "Pdf");
      Assert.Equal("Pdf", preset.Attributes["Type"]);
      Assert.Equal("weekly.pdf", preset.SafeGetInnerText(ReportSettingsModel.FilenameProperty));
    }
  }
}
