// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using System.Windows.Input;

namespace Prism.Commands;

public class DelegateCommand(Action executeMethod) : ICommand
{
    event EventHandler? ICommand.CanExecuteChanged { add { } remove { } }

    public void Execute() => executeMethod();

    bool ICommand.CanExecute(object? parameter) => true;

    void ICommand.Execute(object? parameter) => executeMethod();
}

public class DelegateCommand<T>(Action<T> executeMethod) : ICommand
{
    event EventHandler? ICommand.CanExecuteChanged { add { } remove { } }

    public void Execute(T parameter) => executeMethod(parameter);

    bool ICommand.CanExecute(object? parameter) => true;

    void ICommand.Execute(object? parameter) => executeMethod((T)parameter!);
}
