/*
 * Stand-in for the maker's frameworks Elravo.Utils and Elravo.Tools, written from their callers in
 * this library: type discovery, the package bootstrapping contract, file name helpers, the
 * application manifest with its console logger and texts, and the QML text helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elravo.Utils.Qml;

namespace Elravo.Utils
{
  public static class ReflectUtils
  {
    /// <summary>
    /// The concrete classes of the loaded assemblies that derive from or implement T.
    /// </summary>
    public static List<Type> FindTypesDerivedFromClass<T>()
    {
      return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => FindTypesDerivedFromClass<T>(a)).ToList();
    }

    public static List<Type> FindTypesDerivedFromClass<T>(Assembly aAssembly)
    {
      Type[] types;
      try
      {
        types = aAssembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        types = e.Types.Where(t => t != null).ToArray();
      }
      return types.Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).ToList();
    }
  }

  /// <summary>
  /// The host's texts, looked up by text id. This stand-in loads none, so every id comes back as
  /// itself.
  /// </summary>
  public class TextRepository
  {
    public string LocalizeStringNoFormat(string aTextId)
    {
      return aTextId;
    }
  }
}

namespace Elravo.Utils.Bootstrapping
{
  /// <summary>
  /// A package the host initializes at start and deinitializes at shutdown; 0 means success.
  /// </summary>
  public interface IPackageHandle
  {
    int InitializePackage();
    int DeinitializePackage();
  }
}

namespace Elravo.Utils.StaticUtils
{
  public static class FileUtils
  {
    /// <summary>
    /// The folder of the file's full path, ending in a separator.
    /// </summary>
    public static string GetPath(string aFilename)
    {
      var folder = Path.GetDirectoryName(Path.GetFullPath(aFilename));
      return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// The file name without folder and last extension.
    /// </summary>
    public static string GetBasename(string aFilename)
    {
      return Path.GetFileNameWithoutExtension(aFilename);
    }
  }
}

namespace Elravo.Utils.Manifests
{
  public class Logger
  {
    public void Info(string aFormat, params object[] aArgs)
    {
      Console.WriteLine(aFormat, aArgs);
    }

    public void DumpException(Exception aException, string aMessage)
    {
      Console.Error.WriteLine("{0}: {1}", aMessage, aException);
    }
  }

  public class ApplicationManifest
  {
    public static ApplicationManifest Instance { get; } = new ApplicationManifest();

    public static Logger GetLogger()
    {
      return Instance.Logger;
    }

    public Logger Logger { get; } = new Logger();

    /// <summary>
    /// The program's folder.
    /// </summary>
    public string BasePath => AppDomain.CurrentDomain.BaseDirectory;

    public TextRepository TextRepository => ModelFramework.RootModel.Instance.TextRepository;
  }
}

namespace Elravo.Tools.StaticUtils
{
  public static class QmlExtensions
  {
    /// <summary>
    /// The named child's text, or null when there is no such child.
    /// </summary>
    public static string SafeGetInnerText(this QmlElementNode aNode, string aChildName)
    {
      return aNode?.Node.SelectSingleNode(aChildName)?.InnerText;
    }
  }
}

namespace Elravo.Server.Client
{
  /// <summary>
  /// Stand-in for the licence server's client. It grants no licence, ever.
  /// </summary>
  public class AwsConnector
  {
    public static AwsConnector Instance { get; } = new AwsConnector();

    public bool HasComponentLicense(Guid aLicense)
    {
      return false;
    }
  }
}
