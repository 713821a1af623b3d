/*
 * Combines the base settings contract with model, change-notification and QML serialization
 * interfaces, and adds an asset dependency mode.
 */
using Elravo.ModelFramework;
using Elravo.Utils.Qml;

namespace Elravo.Reporting.Shared
{
    public interface IReportSettingsModel : ICReportSettingsModel, IModelBase, IPublicPropertyChangedRaiser, IQmlSerializable, IQmlDeserializable
    {
        AssetDependencyModes AssetDependencyMode  { get; }
    }
}
