using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Fenberia.Controls.Infrastructure
{
    /// <summary>
    /// Runs an asynchronous delegate as a command. CanExecuteChanged goes through
    /// CommandManager.RequerySuggested, as WPF commands do.
    /// </summary>
    public class AsyncRelayCommand<T> : IAsyncCommand
    {
        private readonly Func<T, Task> _OnExecute;
        private readonly Func<T, bool> _CanExecute;

        public AsyncRelayCommand(Func<T, Task> onExecute) : this(onExecute, null)
        {
        }

        public AsyncRelayCommand(Func<T, Task> onExecute, Func<T, bool> canExecute)
        {
            _OnExecute = onExecute;
            _CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// True without a canExecute delegate.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _CanExecute == null || _CanExecute((T)parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return _OnExecute((T)parameter);
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }
    }
}
