/*
 * Filter that rejects every model, so nothing is available, checked or exported with it.
 */
using Elravo.ModelFramework;

namespace Elravo.Reporting.Shared
{
  public class NullModelFilter : IModelFilter
  {
    public bool IsExportable(BaseModel aModel) { return false; }
    public bool IsDescendable(BaseModel aModel) { return false; }
    public bool IsCheckable(BaseModel aModel) { return false; }
  }
}
