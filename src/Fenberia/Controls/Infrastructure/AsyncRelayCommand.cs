/*
 * Parameterless async command built on AsyncRelayCommand<object>. Its constructors wrap the given
 * delegates in lambdas that ignore the command parameter.
 */
using System;
using System.Threading.Tasks;

namespace Fenberia.Controls.Infrastructure
{
    public class AsyncRelayCommand : AsyncRelayCommand<object>, IAsyncCommand
    {
       public AsyncRelayCommand(Func<Task> onExecute) : base((o) => onExecute()) { }
       public AsyncRelayCommand(Func<Task> onExecute, Func<bool> canExecute) : base((o) => onExecute(), (o) => canExecute()) { }
    }
}
