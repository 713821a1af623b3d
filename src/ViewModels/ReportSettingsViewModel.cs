/*
 * Base view model for an export plugin's settings dialog. ResolveSelection filters the pickable
 * models, lets the subclass build a model picker, checks an initial selection and then tracks
 * checked models to set IsEnabled and AreMultipleModelsSelected. ClearSelection caches the
 * selection per concrete type and disposes the picker. Settings live on Model, change through
 * Filename and the file dialogs, and are validated through IDataErrorInfo. Presets are kept in
 * ExportPresetManager under the plugin's Techname, and a dirty flag decides when storing is
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Elravo.ModelFramework;
using Elravo.ModelFramework.Config;
using Elravo.Utils.Manifests;
using Elravo.Utils.Qml;
using Elravo.Wpf.Framework.App;
using Elravo.Wpf.Framework.Commands;
using Elravo.Wpf.Framework.Dialogs.ModelPicker;
using Elravo.Wpf.Framework.Windows;
using Microsoft.Win32;
using WF = System.Windows.Forms;

namespace Elravo.Reporting.Shared.ViewModels
{
  public abstract class ReportSettingsViewModel : ViewModelBase, IDataErrorInfo
  {
    #region properties

    #region ModelPicker
    public IModelPickerSingle ModelPicker => mModelPicker;
    #endregion //ModelPicker

    //
    // Summary:
    //     Gets or sets the ReportingPluginHandle associated with this ViewModel
    public IReportingPluginHandle Handle { get; set; }

    /// <summary>
    /// Returns an empty list while no picker exists.
    /// </summary>
    public List<ulong> SelectedModels => mModelPicker == null ? new List<ulong>() : mModelPicker.GetCheckedModels();

    /// <summary>
    /// Looks up the application-wide storage under SettingsId. On first use it creates and stores a
    /// new instance, so later calls with the same id share one object.
    /// </summary>
    protected TSettings GetSettings<TSettings>() where TSettings : ReportSettingsModel, new()
    {
      if (ApplicationModel.Instance.Settings.Storage.TryGetValue(SettingsId, out var model))
      {
        return (TSettings) model; // simple unwrap, the model can't be null (per condition on TryGetValue)
      }
      else
      {
        model = new TSettings();
        // the storage will hold an instance of our settings class
        ApplicationModel.Instance.Settings.Storage[SettingsId] = model;
        return (TSettings) model;
      }
    }

    #region IsEnabled
    private bool mIsEnabled;
    public const string IsEnabledProperty = "IsEnabled";

    //
    // Summary:
    //     Gets or sets the IsEnabled property. This observable property indicates if the
    //     plugin is enabled
    public bool IsEnabled
    {
      get => mIsEnabled;
      protected set
      {
        mIsEnabled = value;
        RaisePropertyChanged(IsEnabledProperty);
      }
    }
    #endregion //IsEnabled

    #region AreMultipleModelsSelected
    private bool mAreMultipleModelsSelected;
    public const string AreMultipleModelsSelectedProperty = "AreMultipleModelsSelected";

    //
    // Summary:
    //     Gets or sets the AreMultipleModelsSelected property. This observable property
    //     indicates if more than one model is selected
    public bool AreMultipleModelsSelected
    {
      get => mAreMultipleModelsSelected;
      set
      {
        mAreMultipleModelsSelected = value;
        RaisePropertyChanged(AreMultipleModelsSelectedProperty);
      }
    }
    #endregion //AreMultipleModelsSelected

    /// <summary>
    /// Does nothing here; derived classes can override it and call SelectFile or SelectFolder.
    /// </summary>
    public virtual void OnChooseFileNameClicked(object aParameter)
    {

    }

    public string Filename
    {
      // Model must implement IReportSettingsModel. The setter ignores an unchanged value, so only
      // real edits mark the settings dirty.
      get => (Model as IReportSettingsModel).Filename;
      set
      {
        var model = Model as IReportSettingsModel;
        if (model.Filename == value)
          return;

        model.Filename = value;
        SetDirty();
      }
    }

    /// <summary>
    /// Starts as NullModelFilter, so no model is pickable or exportable until another filter is
    /// assigned.
    /// </summary>
    protected IModelFilter Filter { get; set; }

    public Guid RequiredLicense => mPluginInfo.RequiredLicense;

    public bool IsAvailable => mPluginInfo.IsAvailable();
    public IBuyFromViewModel BuyComponentViewModel { get; set; } = null;
    public System.Windows.Media.ImageSource SmallIcon => mPluginInfo.SmallIcon;
    public System.Windows.Media.ImageSource BigIcon => mPluginInfo.BigIcon;
    #endregion

    /// <summary>
    /// Both lists are handed to CreateModelPicker. ResolveSelection appends to mAvailable without
    /// clearing it, and ClearSelection empties both.
    /// </summary>
    readonly ObservableList<BusinessModel> mAvailable = new ObservableList<BusinessModel>();
    readonly ObservableList<BusinessModel> mSelected = new ObservableList<BusinessModel>();

    #region Implementation of IDataErrorInfo
    /// <summary>
    /// Joins, with commas, the messages of each column that failed its last query through the
    /// indexer.
    /// </summary>
    public string Error => string.Join(", ", mErrors.Values.ToArray());

    readonly Dictionary<string, string> mErrors = new Dictionary<string, string>();

    /// <summary>
    /// Only Filename is validated; any other column returns an empty string and loses its old
    /// entry. The result is kept in mErrors for Error.
    /// </summary>
    public string this[string aColumnName]
    {
      get
      {
        string error = string.Empty;

        if (aColumnName == nameof(Filename))
        {
          string res = ValidateFileName(Filename);
          if (!string.IsNullOrEmpty(res))
          {
            error = res;
          }
        }

        if (!string.IsNullOrEmpty(error))
        {
          mErrors[aColumnName] = error;
        }
        else
        {
          mErrors.Remove(aColumnName);
        }

        return error;
      }
    }

    /// <summary>
    /// Returns an error text, or an empty string for an acceptable name; this base accepts
    /// everything.
    /// </summary>
    protected virtual string ValidateFileName(string aInput)
    {
      return string.Empty;
    }
    #endregion

    protected abstract ulong SettingsId { get; }

    /// <summary>
    /// May return null, in which case ResolveSelection skips the initial selection and change
    /// tracking.
    /// </summary>
    protected abstract IModelPickerSingle CreateModelPicker(ObservableList<BusinessModel> aSelected, ObservableList<BusinessModel> aAvailable);

    protected ReportSettingsViewModel(ReportPluginInfo aPluginInfo)
    {
      // CreatePresets runs with an empty PresetName, so no row matches. mDirty is cleared
      // afterwards so the view model starts clean.
      Filter = new NullModelFilter();
      mPluginInfo = aPluginInfo;
      StorePresetCommand = new DelegateCommand(ExecuteStorePreset, CanExecuteStorePreset);
      RemovePresetCommand = new DelegateCommand(ExecuteRemovePreset);
      LoadOrStorePresetCommand = new DelegateCommand(ExecuteLoadOrStorePreset, CanExecuteLoadOrStorePreset);
      CreatePresets();
      mDirty = false;
    }

    public override void Dispose()
    {
      mPresets.ClearAndDispose();
      base.Dispose();
    }

    protected void SetDirty()
    {
      mDirty = true;
    }

    public void ResolveSelection(BusinessModel aCurrentModel, List<BusinessModel> aSelectedModels,
                                 bool aRecursive, IEnumerable<BusinessModel> aAllModels)
    {
      // Models that are only exportable, neither checkable nor descendable, stay out of the
      // available list.
      foreach (BusinessModel model in aAllModels)
      {
        if (Filter.IsCheckable(model) || Filter.IsDescendable(model))
        {
          mAvailable.Add(model);
        }
      }

      // The initial selection is resolved before subscribing, so its change does not reach
      // OnCheckedModelsChanged. VerifyCheckedModels then recomputes IsEnabled from exportable
      // models only, replacing the value ResolveInitialSelection set.
      mModelPicker = CreateModelPicker(mSelected, mAvailable);
      if (mModelPicker != null)
      {
        ResolveInitialSelection(aCurrentModel, aSelectedModels, aRecursive);
        VerifyCheckedModels(mModelPicker.GetCheckedModels());

        mModelPicker.CheckedModelsChanged += OnCheckedModelsChanged;
      }
    }

    /// <summary>
    /// Adds the model itself unconditionally, recurses into descendable children and adds
    /// exportable children. Example: root R with a descendable child A holding exportable X, plus
    /// an exportable child B, yields {R, A, X, B}. A child that is both descendable and exportable
    /// is added once.
    /// </summary>
    protected virtual void CollectModels(HashSet<ulong> aCheckedModels, HierarchicalModel aModel)
    {
      aCheckedModels.Add(aModel.Id);
      foreach (HierarchicalModel model in aModel.Children)
      {
        if (Filter.IsDescendable(model))
        {
          CollectModels(aCheckedModels, model);
        }
        if (Filter.IsExportable(model))
        {
          aCheckedModels.Add(model.Id);
        }
      }
    }

    /// <summary>
    /// Static, so it is shared by all instances and keyed by the concrete view model type.
    /// ClearSelection writes it and ClearCachedSelection empties it.
    /// </summary>
    static readonly Dictionary<Type, List<ulong>> sCachedLastSelection = new Dictionary<Type, List<ulong>>();

    public static void ClearCachedSelection()
    {
      sCachedLastSelection.Clear();
    }

    /// <summary>
    /// Adds the root's default model and returns false, which makes ResolveInitialSelection select
    /// recursively.
    /// </summary>
    private bool GetLastSelection(ICollection<BusinessModel> aList)
    {
      // note: Root might be needed as a default in some cases where file selections can be restored
      aList.Add(RootModel.Instance.DefaultModel());

      return false;
    }

    /// <summary>
    /// Reads SelectedModels, so it must run while the picker still exists. An existing entry for
    /// this type is overwritten.
    /// </summary>
    void SetLastSelection()
    {
      List<ulong> selections = null;
      if (!sCachedLastSelection.TryGetValue(GetType(), out selections))
      {
        selections = new List<ulong>();
        sCachedLastSelection.Add(GetType(), selections);
      }

      selections.Clear();
      selections.AddRange(SelectedModels);
    }
    /// <summary>
    ///
    /// Override this method to provide specific default selections. This is also the place, where IsEnabled must be set if any models are selected
    /// </summary>
    /// <param name="aCurrentModel">Point of concern</param>
    /// <param name="aSelectedModels">Selected models</param>
    /// <param name="aRecursive">If <c>true</c> every descendent from the selected models is selected too</param>
    protected virtual void ResolveInitialSelection(BusinessModel aCurrentModel, List<BusinessModel> aSelectedModels, bool aRecursive)
    {
      // The list is copied so the caller's list stays unchanged. Priority: the given selection,
      // else the current model, else the root default with recursion forced on.
      var models = new List<BusinessModel>(aSelectedModels);

      if (models.Count == 0)
      {
        // current selection was empty

        if (aCurrentModel != null)
        {
          // use current POI if exists
          models.Add(aCurrentModel);
        }
        else
        {
          // try to restore the last selection
          aRecursive = !GetLastSelection(models);
        }
      }

      HashSet<ulong> checkedModels = new HashSet<ulong>();
      // Example: a descendable folder F with exportable children C1 and C2 checks F, C1 and C2
      // when aRecursive is true. When it is false, F adds nothing unless F itself is exportable.
      foreach (BusinessModel businessModel in models)
      {
        if (Filter.IsDescendable(businessModel))
        {
          if (aRecursive)
          {
            CollectModels(checkedModels, businessModel);
          }
        }

        if (Filter.IsExportable(businessModel) && !checkedModels.Contains(businessModel.Id))
        {
          checkedModels.Add(businessModel.Id);
        }
      }
      mModelPicker.SetCheckedModels(checkedModels);
      mModelPicker.CollapseToFirstChecked();
      // The count includes non-exportable containers added by CollectModels.
      IsEnabled = (checkedModels.Count > 0);
    }

    /// <summary>
    /// Null before ResolveSelection, when CreateModelPicker returned null, and after
    /// ClearSelection.
    /// </summary>
    protected IModelPickerSingle mModelPicker;

    void OnCheckedModelsChanged(Object aSender, EventArgs aE)
    {
      VerifyCheckedModels(mModelPicker.GetCheckedModels());
    }

    public virtual void ClearSelection()
    {
      // The selection is cached before the picker goes away. The handler is detached before
      // disposal so the picker no longer calls back.
      SetLastSelection();
      if (mModelPicker != null)
      {
        mModelPicker.CheckedModelsChanged -= OnCheckedModelsChanged;
        mModelPicker.Dispose();
        mModelPicker = null;
      }

      mAvailable.Clear();
      mSelected.Clear();
    }

    protected virtual void VerifyCheckedModels(List<ulong> aCheckedModels)
    {
      // Only exportable models count, so a selection of folders alone leaves the export disabled.
      IEnumerable<BusinessModel> checkedModels = aCheckedModels.Select(id => ModelRepository.Instance.GetModel<BusinessModel>(id));

      int exportables = checkedModels.Count(Filter.IsExportable);
      AdjustToCount(exportables);
    }

    /// <summary>
    /// Example: a count of 0 disables the export, 1 enables it, and 3 enables it and sets
    /// AreMultipleModelsSelected.
    /// </summary>
    protected virtual void AdjustToCount(int aCount)
    {
      IsEnabled = (aCount > 0);
      AreMultipleModelsSelected = (aCount > 1);
    }

    // dialog functions
    protected void SelectFile(string aCaptionLid, string aFilter, string aDefaultExtension)
    {
      var texts = ApplicationManifest.Instance.TextRepository;

      // The dialog starts from the current Filename. Filename changes, marking the settings dirty,
      // only when the user confirms.
      var saveFileDialog = new SaveFileDialog
                           {
                             FileName = Path.GetFileName(Filename),
                             InitialDirectory = Path.GetDirectoryName(Filename),
                             DefaultExt = aDefaultExtension,
                             AddExtension = true,
                             CheckPathExists = true,
                             Filter = aFilter,
                           };
      if (!string.IsNullOrEmpty(aCaptionLid))
      {
        saveFileDialog.Title = texts.LocalizeStringNoFormat(aCaptionLid);
      }

      if (saveFileDialog.ShowDialog() == true)
      {
        Filename = saveFileDialog.FileName;
      }
    }

    protected void SelectFolder(string aDescriptionLid)
    {
      var texts = ApplicationManifest.Instance.TextRepository;

      // The chosen folder is stored in Filename, so folder exports use the same property and
      // validation.
      var folderDialog = new WF.FolderBrowserDialog {ShowNewFolderButton = true};
      if (!string.IsNullOrEmpty(aDescriptionLid))
      {
        folderDialog.Description = texts.LocalizeStringNoFormat(aDescriptionLid);
      }

      if (folderDialog.ShowDialog() == WF.DialogResult.OK)
      {
        Filename = folderDialog.SelectedPath;
      }
    }

    public virtual void ConfigChanged()
    {
      // An empty property name tells WPF bindings that every property changed, which refreshes the
      // whole dialog after a preset loads.
      RaisePropertyChanged(String.Empty);
    }

    #region Presets

    public System.Windows.Input.ICommand StorePresetCommand { get; private set; }
    public System.Windows.Input.ICommand RemovePresetCommand { get; private set; }
    public System.Windows.Input.ICommand LoadOrStorePresetCommand { get; private set; }

    private int mSelectedPresetIndex = -1;
    /// <summary>
    /// Acts as a trigger. Picking a row loads that preset and copies its name into PresetName, then
    /// the index resets to -1 so the same row can be picked again. While mDoNotLoadPreset is set,
    /// nothing loads.
    /// </summary>
    public int SelectedPresetIndex
    {
      get => mSelectedPresetIndex;
      set
      {
        mSelectedPresetIndex = value;
        if (value != -1 && !mDoNotLoadPreset)
        {
          LoadPreset(Presets[value].DisplayName);
          PresetName = Presets[value].DisplayName;
        }

        mSelectedPresetIndex = -1;
        RaisePropertyChanged("SelectedPresetIndex");
      }
    }

    private string mPresetName = string.Empty;
    public string PresetName
    {
      get => mPresetName;
      set
      {
        mPresetName = value;
        RaisePropertyChanged("PresetName");
      }
    }

    readonly ObservableList<PresetViewModel> mPresets = new ObservableList<PresetViewModel>();
    public ObservableList<PresetViewModel> Presets => mPresets;

    private void ExecuteStorePreset(object aParameter)
    {
      // Asks for confirmation when the name is already listed, ignoring case; declining leaves
      // everything unchanged.
      if (mPresets.Any(p => string.Compare(p.DisplayName, mPresetName, StringComparison.InvariantCultureIgnoreCase) == 0))
      {
        if (MessageBoxEx.Show(RootModel.Instance.TextRepository.LocalizeStringNoFormat("Elravo.Editor.Export.Preset.OverwritePreset.Text"), string.Empty,
          System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) != System.Windows.MessageBoxResult.Yes)
        {
          return;
        }
      }
      // The preset stays in ExportPresetManager's memory, and the list is rebuilt so a new name
      // appears.
      StorePreset(PresetName);
      CreatePresets();
    }

    private void ExecuteRemovePreset(object aParameter)
    {
      var vm = aParameter as PresetViewModel;
      if (vm == null)
        return;

      RemovePreset(vm.DisplayName);
      CreatePresets();
    }

    private bool CanExecuteLoadOrStorePreset(object aParameter)
    {
      var preset = ExportPresetManager.GetPreset(mPresetName, mPluginInfo.Techname);
      return preset != null || CanExecuteStorePreset(aParameter);
    }

    private void ExecuteLoadOrStorePreset(object aParameter)
    {
      var preset = ExportPresetManager.GetPreset(mPresetName, mPluginInfo.Techname);
      // An existing name always loads, replacing current settings even if they have unsaved edits;
      // any other name is stored.
      if (preset != null)
      {
        LoadPreset(mPresetName);
      }
      else
      {
        StorePreset(mPresetName);
        CreatePresets();
      }
    }

    private QmlDocument GetSettings()
    {
      // The Type attribute is the key SetPreset reads. Example: storing Weekly for Techname T
      // gives a Preset with DisplayName Weekly and Type T, wrapping an ExportSettings element with
      // Type T and a Filename child. GetPreset later returns that ExportSettings element.
      QmlDocument qml = new QmlDocument("ExportSettings", "Type", mPluginInfo.Techname);
      if (Model is ReportSettingsModel settings)
      {
        settings.AddToQml(qml.RootNode);
      }


      return qml;
    }

    private bool CanExecuteStorePreset(object aParameter)
    {
      // Example: with preset A stored and nothing edited, storing A is disabled. Changing
      // Filename, or typing a new name B, enables it. A blank name never does.
      return !string.IsNullOrWhiteSpace(mPresetName) && (mDirty || ExportPresetManager.GetPreset(mPresetName, mPluginInfo.Techname) == null);
    }

    private void CreatePresets()
    {
      // The typed name is kept so the rebuilt list can point at its row; the new rows come sorted
      // and cover this plugin only.
      string oldName = mPresetName;
      mPresets.ClearAndDispose();
      var presets = ExportPresetManager.GetPresets(mPluginInfo.Techname);
      foreach (string preset in presets)
      {
        mPresets.Add(new PresetViewModel(this) {DisplayName = preset});
      }

      try
      {
        // Because loading is blocked here, setting the index only raises its change. The finally
        // block clears the flag even if the lookup throws.
        mDoNotLoadPreset = true;
        SelectedPresetIndex = Presets.FindIndex(p => string.Compare(p.DisplayName, oldName, StringComparison.InvariantCultureIgnoreCase) == 0);
      }
      finally
      {
        mDoNotLoadPreset = false;
      }
    }

    private void LoadPreset(string aPresetName)
    {
      var preset = ExportPresetManager.GetPreset(aPresetName, mPluginInfo.Techname);
      if (preset != null)
      {
        // Needs a ReportSettingsModel. ReadFromQml sets the model directly, not through this view
        // model's Filename, so SetDirty is not called.
        if (Model is ReportSettingsModel settings)
        {
          settings.ReadFromQml(preset);
          ConfigChanged();
          mDirty = false;
        }
      }
    }

    private void StorePreset(string aPresetName)
    {
      var settings = GetSettings();

      ExportPresetManager.SetPreset(aPresetName, settings.RootNode);
      mDirty = false;
    }

    private void RemovePreset(string aPresetName)
    {
      ExportPresetManager.RemovePreset(aPresetName, mPluginInfo.Techname);
    }

    #endregion


    /// <summary>
    /// Its Techname is the key of every preset this view model reads or writes.
    /// </summary>
    private readonly ReportPluginInfo mPluginInfo;
    /// <summary>
    /// Set by SetDirty and cleared by the constructor, LoadPreset and StorePreset; an existing
    /// preset can be stored again only after an edit.
    /// </summary>
    private bool mDirty;
    private bool mDoNotLoadPreset = false;
  }
}
