using System.Windows.Input;

namespace PelreRio.Commands
{
	/// <summary>
	/// Command contract with parameterless Execute and CanExecute besides the ICommand ones.
	/// </summary>
	public interface IDelegateCommand : ICommand
	{
		void RaiseCanExecuteChanged();

		void Execute();

		bool CanExecute();
	}
}
