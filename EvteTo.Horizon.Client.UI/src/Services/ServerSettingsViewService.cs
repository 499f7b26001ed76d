/*
 * Opens the server settings either as a modeless dialog or as an in-page navigation, both driven
 * by the same three parameters: server, selected item name and selected item type. The dialog path
 * goes straight to the dialog service, while the page path publishes the parameters as an event
 * for subscribers to navigate with.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.UI.Contracts;
using Prism.Events;
using Prism.Regions;
using System.Collections.Generic;
using Prism.Common;
using Prism.Services.Dialogs;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class ServerSettingsViewService : IServerSettingsViewService
    {
        private readonly IDialogServiceEx dialogService;
        private readonly IEventAggregator eventAggregator;

        public ServerSettingsViewService(IDialogServiceEx dialogService, IEventAggregator eventAggregator)
        {
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }

        private IEnumerable<KeyValuePair<string, object>> CreateParameters(IServer server, SettingType settingType, string name)
        {
            return new Dictionary<string, object>
                   {
                        { "server", server },
                        { "selectedItemName", name },
                        { "selectedItemType", settingType }
                   };
        }

        public IDialogWindowEx ShowDialog(IServer server, SettingType settingType, string name)
        {
            var parameters = new DialogParameters();
            parameters.FromParameters(this.CreateParameters(server, settingType, name));

            // Each call opens a new dialog; no earlier instance is tracked or reused.
            var dialog = this.dialogService.ShowModaless("ServerSettingsView", parameters, null);
            return dialog;
        }

        public void NavigateToPage(IServer server, SettingType settingType, string name)
        {
            var parameters = new NavigationParameters();
            parameters.FromParameters(this.CreateParameters(server, settingType, name));
            // Nothing navigates here directly; without a subscriber to this event the request has
            // no effect.
            this.eventAggregator.GetEvent<ServerSettingsNavigationEvent>().Publish(parameters);
        }
    }
}
