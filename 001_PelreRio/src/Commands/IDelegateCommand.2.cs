using System.Windows.Input;

namespace PelreRio.Commands
{
	/// <summary>
	/// Typed variant of the delegate command, taking a parameter of type T.
	/// </summary>
	public interface IDelegateCommand<T> : ICommand
	{
		void RaiseCanExecuteChanged();

		void Execute(T parameter);

		bool CanExecute(T parameter);
	}
}
