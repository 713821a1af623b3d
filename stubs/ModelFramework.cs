/*
 * Stand-in for the maker's framework Elravo.ModelFramework, written from its callers in this
 * library: model base classes with ids and children, the model repository, the root model, type
 * infos, change notification and an observable list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Elravo.ModelFramework.Schema;
using Elravo.Utils;

namespace Elravo.ModelFramework
{
  public interface IModelBase
  {
  }

  public interface IPublicPropertyChangedRaiser
  {
    void RaisePropertyChanged(string aPropertyName);
  }

  public class BaseModel : PropertyChangedNotifier
  {
  }

  /// <summary>
  /// Gets a unique id on creation and registers itself in ModelRepository under it.
  /// </summary>
  public class HierarchicalModel : BaseModel
  {
    private static ulong sLastId;

    public HierarchicalModel()
    {
      Id = ++sLastId;
      ModelRepository.Instance.Register(this);
    }

    public ulong Id { get; }

    public List<HierarchicalModel> Children { get; } = new List<HierarchicalModel>();
  }

  public class BusinessModel : HierarchicalModel
  {
  }

  public class ModelRepository
  {
    public static ModelRepository Instance { get; } = new ModelRepository();

    private readonly Dictionary<ulong, HierarchicalModel> mModels = new Dictionary<ulong, HierarchicalModel>();

    internal void Register(HierarchicalModel aModel)
    {
      mModels[aModel.Id] = aModel;
    }

    /// <summary>
    /// Null when no model has the id or it is not a T.
    /// </summary>
    public T GetModel<T>(ulong aId) where T : class
    {
      return mModels.TryGetValue(aId, out var model) ? model as T : null;
    }
  }

  public class RootModel
  {
    public static RootModel Instance { get; } = new RootModel();

    private readonly BusinessModel mDefaultModel = new BusinessModel();

    /// <summary>
    /// The root of the business model tree.
    /// </summary>
    public BusinessModel DefaultModel()
    {
      return mDefaultModel;
    }

    public TextRepository TextRepository { get; } = new TextRepository();
  }

  /// <summary>
  /// Stands for one model type; TypeInfoManager gives one per type.
  /// </summary>
  public class TypeInfo
  {
    internal TypeInfo()
    {
    }
  }

  public static class TypeInfoManager
  {
    private static readonly Dictionary<Type, TypeInfo> sTypeInfos = new Dictionary<Type, TypeInfo>();

    /// <summary>
    /// Gives the same TypeInfo for every call with one type.
    /// </summary>
    public static TypeInfo GetTypeInfo(Type aType)
    {
      if (!sTypeInfos.TryGetValue(aType, out var info))
      {
        info = new TypeInfo();
        sTypeInfos.Add(aType, info);
      }
      return info;
    }
  }

  public class PropertyChangedNotifier : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public void RaisePropertyChanged(string aPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
    }
  }

  public class UiModel : BaseModel, IModelBase, IPublicPropertyChangedRaiser
  {
    public virtual IClassSchema ClassSchema => null;

    public virtual TypeInfo TypeInfo => TypeInfoManager.GetTypeInfo(GetType());
  }

  public class ObservableList<T> : ObservableCollection<T>
  {
    public int FindIndex(Predicate<T> aMatch)
    {
      return ((List<T>) Items).FindIndex(aMatch);
    }

    /// <summary>
    /// Disposes the items that are IDisposable, then empties the list.
    /// </summary>
    public void ClearAndDispose()
    {
      foreach (var item in this)
      {
        (item as IDisposable)?.Dispose();
      }
      Clear();
    }
  }
}

namespace Elravo.ModelFramework.Config
{
  public class ApplicationModel
  {
    public static ApplicationModel Instance { get; } = new ApplicationModel();

    public ApplicationSettings Settings { get; } = new ApplicationSettings();
  }

  public class ApplicationSettings
  {
    /// <summary>
    /// The application's settings models, keyed by each one's settings id.
    /// </summary>
    public Dictionary<ulong, UiModel> Storage { get; } = new Dictionary<ulong, UiModel>();
  }
}

namespace Elravo.ModelFramework.Schema
{
  public interface IInterfaceSchema
  {
  }

  public interface IClassSchema
  {
  }

  // The id attributes take the ids that the maker's framework reads; nothing here reads them.
  [AttributeUsage(AttributeTargets.Interface)]
  public class InterfaceIdAttribute : Attribute
  {
    public InterfaceIdAttribute(int aId)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class PropertyIdAttribute : Attribute
  {
    public PropertyIdAttribute(int aId)
    {
    }
  }
}

namespace Elravo.ModelFramework.Attributes
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ClassIdAttribute : Attribute
  {
    public ClassIdAttribute(int aId)
    {
    }
  }

  /// <summary>
  /// Marks a property that is not stored with the model.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class TransientModelPropertyAttribute : Attribute
  {
  }
}

namespace Elravo.ModelFramework.Utils
{
  /// <summary>
  /// A part of an export's progress; this library only passes it on.
  /// </summary>
  public class ProgressSegment
  {
  }
}
