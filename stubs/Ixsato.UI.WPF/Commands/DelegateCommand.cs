// Stand-in for the maker's Ixsato.UI.WPF library (not available here): its command classes.
// Only the constructors the licence control (Ixsato.Licence.UI.WPF) calls.
using System;
using System.Windows.Input;

namespace Ixsato.UI.WPF.Commands
{
    /// <summary>
    /// A command that is always enabled and runs its action with the command parameter.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }

    /// <summary>
    /// A command whose action is an async void handler: Execute returns at the handler's first await.
    /// </summary>
    public class AsyncCommand : DelegateCommand
    {
        public AsyncCommand(Action<object> execute) : base(execute)
        {
        }
    }

    /// <summary>
    /// A command enabled while its condition holds; WPF asks again on each requery.
    /// </summary>
    public class RelayCommand : DelegateCommand
    {
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<bool> canExecute) : base(execute)
        {
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute();
    }
}
