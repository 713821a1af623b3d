/*
 * Describes one report plugin. IsAvailable is true when RequiredLicense is Guid.Empty; otherwise
 * it is true only when the server connector reports that component licence.
 */
using System;
using System.Windows.Media;
using Elravo.Server.Client;

namespace Elravo.Reporting.Shared
{
  public class ReportPluginInfo
  {
    public int SortOrder { get; set; }
    public Guid RequiredLicense { get; set; } = Guid.Empty;

    public Guid Guid { get; set; }
    public string Techname { get; set; }
    public string DisplayNameLid { get; set; }
    public ImageSource SmallIcon { get; set; }
    public ImageSource BigIcon { get; set; }

    public bool IsAvailable()
    {
      return RequiredLicense == Guid.Empty || AwsConnector.Instance.HasComponentLicense(RequiredLicense);
    }
  }
}
