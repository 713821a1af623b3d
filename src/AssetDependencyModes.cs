/*
 * Lists the asset dependency modes a report settings model can report.
 */
namespace Elravo.Reporting.Shared
{
    public enum AssetDependencyModes
    {
        None,
        Files,
        Thumbnails
    }
}
