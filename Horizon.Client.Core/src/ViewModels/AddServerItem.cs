/*
 * List item exposing the localized add-server button text as its Name.
 */
using Horizon.Client.Assets;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels
{
    internal class AddServerItem : BindableBase
    {
        public string Name => Resources.AddServer_Button;
    }
}
