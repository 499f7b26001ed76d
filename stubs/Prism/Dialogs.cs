// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using Prism.Common;

namespace Prism.Services.Dialogs;

public interface IDialogParameters
{
    void Add(string key, object value);

    bool ContainsKey(string key);

    T GetValue<T>(string key);
}

public class DialogParameters : ParametersBase, IDialogParameters
{
}
