/*
 * Bindable item that exposes only a localized "add server" display name.
 */
using Prism.Mvvm;
using EvteTo.Horizon.Client.UI.Properties;

namespace EvteTo.Horizon.Client.UI.ViewModels;

internal class AddServerItem : BindableBase
{
    public string Name => Resources.AddServer_Button;
}
