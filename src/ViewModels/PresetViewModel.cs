/*
 * One row of the preset list, holding the preset's name and its parent's remove command.
 */
using System.Windows.Input;
using Elravo.ModelFramework;

namespace Elravo.Reporting.Shared.ViewModels
{
  public class PresetViewModel : PropertyChangedNotifier
  {
    public PresetViewModel(ReportSettingsViewModel aViewModel)
    {
      // All rows share this command. ExecuteRemovePreset acts only when its parameter is a
      // PresetViewModel, and it removes the preset named by that row.
      RemoveCommand = aViewModel.RemovePresetCommand;
    }

    #region DisplayName

    // Summary:
    //     Gets or sets the DisplayName property. This observable property indicates the display name of the preset
    public string DisplayName
    {
      get => mDisplayName;
      set
      {
        mDisplayName = value;
        RaisePropertyChanged("DisplayName");
      }
    }

    #endregion


    #region RemoveCommand

    // Summary:
    //     Gets or sets the RemoveCommand property. This observable property indicates the command to remove the preset
    public ICommand RemoveCommand { get; private set; }

    #endregion

    private string mDisplayName = string.Empty;
  }
}
