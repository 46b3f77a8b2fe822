/*
 * Schedules CanExecuteChanged for an MvvmLight RelayCommand on the UI dispatcher, so code on any
 * thread can refresh command state.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using System.Windows;
using System.Windows.Input;

namespace System.Windows.Input
{
    /// <summary>
    /// Extension methods for Command.
    /// </summary>
    public static class CommandExtensions
    {
        /// <summary>
        /// Raise CanExecuteChanged event on UI thread.
        /// </summary>
        public static void RaiseCanExecuteChanged(this ICommand source)
        {
            var command = source as RelayCommand;
            // Any other ICommand is skipped.
            if (command == null)
            {
                return;
            }

            // BeginInvoke queues the call and returns without waiting for it.
            DispatcherHelper.UIDispatcher.BeginInvoke(Threading.DispatcherPriority.Normal,
                new Action(() =>
                    {
                        command.RaiseCanExecuteChanged();
                    }));
        }
    }
}
