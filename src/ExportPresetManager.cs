/*
 * Keeps the export presets of all plugins in one in-memory QML document, whose root holds Preset
 * elements. Each Preset has a display name and an exporter type and wraps that exporter's settings
 * element. LoadFromFile chooses the document and remembers the file that Save writes back to. The
 * other methods change only memory, so nothing reaches disk until Save or SaveToFile is called.
 * Presets are told apart by the pair of name and type, compared with exact, case-sensitive
 * equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elravo.Utils.Manifests;
using Elravo.Utils.Qml;
using Elravo.Utils.StaticUtils;

namespace Elravo.Reporting.Shared
{
  public static class ExportPresetManager
  {
    public const string PresetsFileName = "ExportPresets.xml";

    private const string RootTagName = "ExportPresets";
    private const string EntryTagName = "Preset";
    private const string AttrDisplayName = "DisplayName";
    private const string AttrType = "Type";

    private static QmlDocument sSettings;
    private static string sFullFilename;

    /// <summary>
    /// The setter never stores null; it substitutes an empty document with only the root element.
    /// The getter stores such a document while nothing has been assigned.
    /// </summary>
    private static QmlDocument Settings
    {
      get => sSettings ?? (sSettings = new QmlDocument(RootTagName));
      set => sSettings = value ?? new QmlDocument(RootTagName);
    }

    /// <summary>
    /// A missing file is not an error: the store starts empty and keeps the name, so a later Save
    /// creates the file. A failed read drops the name so Save does nothing, leaves the previous
    /// presets in memory and logs the exception.
    /// </summary>
    public static void LoadFromFile(string aFilename)
    {
      try
      {
        if (File.Exists(aFilename))
        {
          Settings = QmlDocument.CreateFromFile(aFilename);
          sFullFilename = aFilename;
        }
        else
        {
          Settings = null;
          sFullFilename = aFilename;
        }
      }
      catch (Exception e)
      {
        sFullFilename = null;
        ApplicationManifest.GetLogger().DumpException(e, "Failed to load Export-Presets");
      }
    }

    public static bool SaveToFile(string aFilename)
    {
      var saveSettings = new QmlWriteSettings {IndentionMode = IndentionMode.Tabs};
      try
      {
        // Creates the directory that FileUtils.GetPath gives for the file before writing. A
        // failure in either step is logged and returned as false instead of thrown.
        Directory.CreateDirectory(FileUtils.GetPath(aFilename));
        Settings.SaveToFile(aFilename, saveSettings);
        return true;
      }
      catch (Exception e)
      {
        ApplicationManifest.GetLogger().DumpException(e, "Failed to save Export-Presets");
      }
      return false;
    }

    public static void Save()
    {
      // Does nothing until LoadFromFile has remembered a name, and again after a failed load.
      if (!string.IsNullOrEmpty(sFullFilename))
      {
        SaveToFile(sFullFilename);
      }
    }

    public static void Clear()
    {
      // Empties only the in-memory presets; the remembered name stays, so a following Save writes
      // an empty presets file.
      Settings = null;
    }

    /// <summary>
    /// Scans the root's Preset children in document order and returns the first whose name and type
    /// both match, or null.
    /// </summary>
    private static QmlElementNode FindPreset(string aDisplayName, string aExporterName)
    {
      var entries = Settings.SelectNodes($"/{RootTagName}/{EntryTagName}");
      foreach (QmlElementNode entry in entries)
      {
        if (entry.Attributes[AttrDisplayName] == aDisplayName && entry.Attributes[AttrType] == aExporterName)
        {
          return entry;
        }
      }

      return null;
    }
    /// <summary>
    /// Removes only the first matching entry and returns false when none matched.
    /// </summary>
    public static bool RemovePreset(string aDisplayName, string aExporterName)
    {
      var entry = FindPreset(aDisplayName, aExporterName);
      if (entry != null)
      {
        Settings.RootNode.Nodes.Remove(entry);
        return true;
      }
      return false;
    }

    /// <summary>
    /// A whole QmlDocument is unwrapped to its root element. The type is read from that element's
    /// Type attribute, so an entry with the same name and type is replaced rather than duplicated.
    /// </summary>
    public static bool SetPreset(string aDisplayName, QmlElementNode aSettings)
    {
      if (aSettings == null)
      {
        return false;
      }

      if (aSettings is QmlDocument document)
      {
        aSettings = document.RootNode;
      }

      string exporterName = aSettings.Attributes[AttrType];
      RemovePreset(aDisplayName, exporterName);
      var entry = new QmlElementNode(EntryTagName, AttrDisplayName, aDisplayName, AttrType, exporterName);
      entry.Nodes.Add(aSettings);
      Settings.RootNode.AddNode(entry);
      return true;
    }

    public static QmlElementNode GetPreset(string aDisplayName, string aExporterName)
    {
      var entry = FindPreset(aDisplayName, aExporterName);
      // Returns the entry's ExportSettings child, the element that ReportSettingsViewModel builds
      // when storing, or null.
      return entry?.SelectSingleNode("ExportSettings");
    }

    /// <summary>
    /// A null exporter name lists every type, so one name can appear once per type. Entries without
    /// a name are skipped, and the list is sorted.
    /// </summary>
    public static List<string> GetPresets(string aExporterName = null)
    {
      var results = new List<string>();
      var entries = Settings.SelectNodes($"/{RootTagName}/{EntryTagName}");
      foreach (QmlElementNode entry in entries)
      {
        if (aExporterName == null || entry.Attributes[AttrType] == aExporterName)
        {
          var name = entry.Attributes[AttrDisplayName];
          if (!string.IsNullOrEmpty(name))
          {
            results.Add(name);
          }
        }
      }

      results.Sort();
      return results;
    }
  }
}
