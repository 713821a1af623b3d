/*
 * Lists the asset dependency modes a report settings model can report.
 */
using System.Windows;
using Elravo.ModelFramework;
using Elravo.ModelFramework.Schema;

namespace Elravo.Reporting.Shared
{
    public enum AssetDependencyModes
    {
        None,
        Files,
        Thumbnails
    }
}
