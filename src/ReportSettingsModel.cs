/*
 * Abstract base for an export plugin's stored settings. It holds the output file name, writes it
 * into a QML element as a Filename child and reads it back, and ReportSettingsViewModel uses this
 * for presets. Subclasses extend AddToQml and ReadFromQml with their own fields.
 */
using Elravo.ModelFramework;
using Elravo.ModelFramework.Schema;
using Elravo.Tools.StaticUtils;
using Elravo.Utils.Qml;
using Elravo.ModelFramework.Attributes;

namespace Elravo.Reporting.Shared
{
  [ClassId(133)]
  public abstract class ReportSettingsModel : UiModel, IReportSettingsModel, ICReportSettingsModel
  {
    public abstract AssetDependencyModes AssetDependencyMode { get; }

    public const string FilenameProperty = "Filename";

    public string Filename
    {
      get => mFileName;
      // Raises the change notification on every assignment, even when the value is the same.
      set
      {
        mFileName = value;
        RaisePropertyChanged(FilenameProperty);
      }
    }

    /// <summary>
    /// Overrides should call this base so the file name stays in the element that ReadFromQml later
    /// reads.
    /// </summary>
    public virtual void AddToQml(QmlElementNode aNode)
    {
      var node = new QmlElementNode(FilenameProperty);
      node.AddText(Filename);
      aNode.Nodes.Add(node);
    }

    public virtual void ReadFromQml(QmlElementNode aNode)
    {
      Filename = aNode.SafeGetInnerText(FilenameProperty);
    }

    [TransientModelProperty]
    public override IClassSchema ClassSchema => sClassSchema;

    [TransientModelProperty]
    public IInterfaceSchema ReportSettingsModelInterfaceSchema => sReportSettingsModelInterfaceSchema;

    [TransientModelProperty]
    public override TypeInfo TypeInfo => sTypeInfo;

    [TransientModelProperty]
    public static TypeInfo StaticTypeInfo => sTypeInfo;

    private static IClassSchema sClassSchema = null;
    private static IInterfaceSchema sReportSettingsModelInterfaceSchema = null;
    private static readonly TypeInfo sTypeInfo = TypeInfoManager.GetTypeInfo(typeof(ReportSettingsModel));
    private string mFileName;
  }
}
