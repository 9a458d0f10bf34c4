/*
 * Extends ICommand with typed Execute and CanExecute overloads, one parameterless and one generic
 * over T, plus RaiseCanExecuteChanged.
 */
using System.Windows.Input;

namespace PelreRio.Commands
{
	public interface IDelegateCommand : ICommand
	{
		void RaiseCanExecuteChanged();

		void Execute();

		bool CanExecute();
	}

	public interface IDelegateCommand<T> : ICommand
	{
		void RaiseCanExecuteChanged();

		void Execute(T parameter);

		bool CanExecute(T parameter);
	}
}
