/*
 * Adapts an execute delegate and an optional can-execute predicate to ICommand; with no predicate
 * the command is always enabled, and a null execute delegate throws at construction.
 */
using System;
using System.Windows.Input;

namespace WpfEngineeringSketch.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object>? _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object>? canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter) => _canExecute == null || _canExecute(parameter!);

        public void Execute(object? parameter) => _execute(parameter!);

        public event EventHandler? CanExecuteChanged
        {
            // Enabled state is re-queried whenever WPF's CommandManager raises RequerySuggested,
            // so nothing here raises the event by hand.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
