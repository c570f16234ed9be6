// Stand-in for Prism's DelegateCommand: runs its action whenever it is executed.
using System.Windows.Input;

namespace Prism.Commands;

public class DelegateCommand(Action executeMethod) : ICommand
{
    event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

    public void Execute() => executeMethod();

    void ICommand.Execute(object parameter) => Execute();

    bool ICommand.CanExecute(object parameter) => true;
}
