/*
 * ICommand types whose action is handed to the IServiceSandbox resolved from TypeLocator at each
 * execution, not at construction. The object-parameter overloads forward to the typed or
 * parameterless ones. CanExecute is true when no predicate was given. CanExecuteChanged fires only
 * when RaiseCanExecuteChanged is called.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Sandbox;

namespace PelreRio.Commands
{
    /// <summary>
    /// Command whose action runs through the service sandbox, which reports its failures.
    /// </summary>
    public class SandboxedCommand : IDelegateCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public SandboxedCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        public bool CanExecute(object parameter) => CanExecute();

        /// <summary>
        /// async void, so a caller of Execute cannot await completion; ExecuteAsync returns the
        /// task for that.
        /// </summary>
        public async void Execute() => await ExecuteAsync();

        public void Execute(object parameter) => Execute();

        public Task ExecuteAsync()
        {
            // When CanExecute is false, the action does not run and an already completed task is
            // returned.
            return CanExecute() ? TypeLocator.Resolve<IServiceSandbox>().Run(_execute) : Task.CompletedTask;
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Typed variant: the parameter is handed to the action.
    /// </summary>
    public class SandboxedCommand<T> : IDelegateCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public SandboxedCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        /// <summary>
        /// A parameter that is not a T, null included, becomes default(T) before the predicate sees
        /// it; Execute(object) below does the same.
        /// </summary>
        public bool CanExecute(object parameter) => CanExecute(parameter is T value ? value : default);

        public async void Execute(T parameter)
        {
            if (CanExecute(parameter))
                await TypeLocator.Resolve<IServiceSandbox>().Run(() => _execute(parameter));
        }

        public void Execute(object parameter) => Execute(parameter is T value ? value : default);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
