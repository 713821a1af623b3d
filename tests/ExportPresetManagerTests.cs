/*
 * Checks the static preset store against files in a fresh temporary folder for each test. Presets
 * are stored with SetPreset, written by Save or SaveToFile, then read back by another
 * LoadFromFile. The assertions fix the listing order, which name and type pair a store replaces or
 * a remove hits, and what a load of unparsable XML leaves behind. The constructor clears the
 * store's private static field by reflection, and Dispose deletes the folder, so no test sees
 * another test's presets or files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Elravo.Tools.StaticUtils;
using Xunit;

// ExportPresetManager is static, so no two tests may use it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elravo.Reporting.Shared.Tests
{
  public class ExportPresetManagerTests : IDisposable
  {
    private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    /// <summary>
    /// The constructor creates only the folder, so the first LoadFromFile of this path in a test
    /// meets a missing file, and the failed-load test expects the file still to be absent at its
    /// end.
    /// </summary>
    private string PresetsFile => Path.Combine(mFolder, ExportPresetManager.PresetsFileName);

    /// <summary>
    /// If the private field is renamed, GetField gives null and SetValue throws, so every test
    /// fails here instead of sharing state.
    /// </summary>
    public ExportPresetManagerTests()
    {
      Directory.CreateDirectory(mFolder);
      // Each test starts with no document stored, as a fresh program does.
      typeof(ExportPresetManager).GetField("sSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
      // Recursive, so it also removes the Missing subfolder that the folder-creating test makes.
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

      // Reloading makes the assertions below read what Save wrote rather than what was stored in
      // memory.
      ExportPresetManager.LoadFromFile(PresetsFile);

      // The lists are expected sorted by name even though Weekly was stored first, and with no
      // type the presets of every type are listed together.
      Assert.Equal(new[] {"Daily", "Weekly"}, ExportPresetManager.GetPresets("Pdf"));
      Assert.Equal(new[] {"Daily", "Sheet", "Weekly"}, ExportPresetManager.GetPresets());
      var preset = ExportPresetManager.GetPreset("Weekly", "Pdf");
      Assert.Equal("Pdf", preset.Attributes["Type"]);
      // FilenameProperty is the preset's child element name here and the property name in the next
      // test's change notification.
      Assert.Equal("weekly.pdf", preset.SafeGetInnerText(ReportSettingsModel.FilenameProperty));
    }
    [Fact]
    public void SettingsComeBackFromAPreset()
    {
      ExportPresetManager.LoadFromFile(PresetsFile);
      // This test passes the root element rather than the document, and SetPreset reports true on
      // storing it.
      Assert.True(ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "weekly.pdf").RootNode));

      var loaded = new TestSettings();
      var changes = new List<string>();
      loaded.PropertyChanged += (aSender, aArgs) => changes.Add(aArgs.PropertyName);
      loaded.ReadFromQml(ExportPresetManager.GetPreset("Weekly", "Pdf"));

      Assert.Equal("weekly.pdf", loaded.Filename);
      // ReadFromQml must raise exactly one notification, for Filename; an extra or a missing one
      // fails this.
      Assert.Equal(new[] {ReportSettingsModel.FilenameProperty}, changes);
    }

    [Fact]
    public void SetPresetReplacesOnlyTheSameNameAndType()
    {
      ExportPresetManager.LoadFromFile(PresetsFile);
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "old.pdf"));
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "new.pdf"));
      // Same name with another type is a second preset, not a replacement, so the unfiltered list
      // below holds Weekly twice.
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Csv", "weekly.csv"));

      Assert.Equal(new[] {"Weekly"}, ExportPresetManager.GetPresets("Pdf"));
      Assert.Equal(new[] {"Weekly", "Weekly"}, ExportPresetManager.GetPresets());
      Assert.Equal("new.pdf", ExportPresetManager.GetPreset("Weekly", "Pdf").SafeGetInnerText(ReportSettingsModel.FilenameProperty));
      Assert.Equal("weekly.csv", ExportPresetManager.GetPreset("Weekly", "Csv").SafeGetInnerText(ReportSettingsModel.FilenameProperty));
      // An unknown name gives null, and a null element is refused with false.
      Assert.Null(ExportPresetManager.GetPreset("Monthly", "Pdf"));
      Assert.False(ExportPresetManager.SetPreset("Monthly", null));
    }

    [Fact]
    public void RemovePresetRemovesOnlyAMatch()
    {
      ExportPresetManager.LoadFromFile(PresetsFile);
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "weekly.pdf"));
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Csv", "weekly.csv"));

      Assert.True(ExportPresetManager.RemovePreset("Weekly", "Pdf"));
      // A second remove of the same pair finds nothing and gives false, while the Csv preset of
      // that name stays.
      Assert.False(ExportPresetManager.RemovePreset("Weekly", "Pdf"));
      Assert.Empty(ExportPresetManager.GetPresets("Pdf"));
      Assert.Equal(new[] {"Weekly"}, ExportPresetManager.GetPresets("Csv"));
    }

    [Fact]
    public void AFailedLoadKeepsThePresetsAndStopsSave()
    {
      var brokenFile = Path.Combine(mFolder, "Broken.xml");
      // Unclosed elements make this file fail to parse.
      File.WriteAllText(brokenFile, "<ExportPresets><Preset>");
      ExportPresetManager.LoadFromFile(brokenFile);
      // Even after a failed load, the store accepts presets in memory.
      ExportPresetManager.SetPreset("Daily", TestSettings.Preset("Pdf", "daily.pdf"));
      Assert.Equal(new[] {"Daily"}, ExportPresetManager.GetPresets());

      // Loading the missing presets file drops Daily, which is why the final listing holds only
      // Weekly.
      ExportPresetManager.LoadFromFile(PresetsFile);
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "weekly.pdf"));

      // A failed load keeps Weekly, and Save then writes nothing: the broken file keeps its text
      // and the presets file is never created.
      ExportPresetManager.LoadFromFile(brokenFile);
      ExportPresetManager.Save();

      Assert.Equal(new[] {"Weekly"}, ExportPresetManager.GetPresets());
      Assert.Equal("<ExportPresets><Preset>", File.ReadAllText(brokenFile));
      Assert.False(File.Exists(PresetsFile));
    }

    [Fact]
    public void SaveCreatesTheFolderAndClearLeavesAnEmptyFile()
    {
      // The Missing folder does not exist yet, so SaveToFile returning true means it created the
      // folder.
      var file = Path.Combine(mFolder, "Missing", ExportPresetManager.PresetsFileName);
      ExportPresetManager.LoadFromFile(file);
      ExportPresetManager.SetPreset("Weekly", TestSettings.Preset("Pdf", "weekly.pdf"));
      Assert.True(ExportPresetManager.SaveToFile(file));

      ExportPresetManager.Clear();
      // The reload finding no presets shows that Save wrote the cleared store to the file that was
      // loaded.
      ExportPresetManager.Save();
      ExportPresetManager.LoadFromFile(file);

      Assert.Empty(ExportPresetManager.GetPresets());
    }
  }
}
