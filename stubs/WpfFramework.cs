/*
 * Stand-in for the maker's framework Elravo.Wpf.Framework, written from its callers in this
 * library: the view model base, commands, the model picker contract and the message box, which
 * hands on to WPF's own.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Elravo.ModelFramework;

namespace Elravo.Wpf.Framework.App
{
  public class ViewModelBase : PropertyChangedNotifier, IDisposable
  {
    /// <summary>
    /// The model this view model shows.
    /// </summary>
    public object Model { get; set; }

    /// <summary>
    /// Holds nothing to release here; view models override it.
    /// </summary>
    public virtual void Dispose()
    {
    }
  }

  /// <summary>
  /// The view model that offers to buy a component that is not licensed.
  /// </summary>
  public interface IBuyFromViewModel
  {
  }
}

namespace Elravo.Wpf.Framework.Commands
{
  public class DelegateCommand : ICommand
  {
    private readonly Action<object> mExecute;
    private readonly Predicate<object> mCanExecute;

    public DelegateCommand(Action<object> aExecute) : this(aExecute, null)
    {
    }

    public DelegateCommand(Action<object> aExecute, Predicate<object> aCanExecute)
    {
      mExecute = aExecute;
      mCanExecute = aCanExecute;
    }

    /// <summary>
    /// WPF asks again whenever its command manager suggests it.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add => CommandManager.RequerySuggested += value;
      remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object aParameter)
    {
      return mCanExecute == null || mCanExecute(aParameter);
    }

    public void Execute(object aParameter)
    {
      mExecute(aParameter);
    }
  }
}

namespace Elravo.Wpf.Framework.Dialogs.ModelPicker
{
  /// <summary>
  /// A model tree with check boxes; plugins implement it.
  /// </summary>
  public interface IModelPickerSingle : IDisposable
  {
    List<ulong> GetCheckedModels();
    void SetCheckedModels(HashSet<ulong> aCheckedModels);
    void CollapseToFirstChecked();
    event EventHandler CheckedModelsChanged;
  }
}

namespace Elravo.Wpf.Framework.Windows
{
  public static class MessageBoxEx
  {
    public static MessageBoxResult Show(string aText, string aCaption, MessageBoxButton aButton, MessageBoxImage aImage)
    {
      return MessageBox.Show(aText, aCaption, aButton, aImage);
    }
  }
}
