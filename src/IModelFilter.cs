/*
 * Declares per-model tests for exporting, descending into children and checkability.
 */
using Elravo.ModelFramework;

namespace Elravo.Reporting.Shared
{
    public interface IModelFilter
    {
        bool IsExportable(BaseModel aModel);
        bool IsDescendable(BaseModel aModel);
        bool IsCheckable(BaseModel aModel);
    }
}
