using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// ViewModel for displaying a server in the server selection list.
    /// </summary>
    public partial class ServerViewModel : ViewModelBase
    {
        private readonly IServerPreference serverPreference;
        private readonly IPreference preference;
        private readonly IGroupPolicies groupPolicies;

        /// <summary>
        /// Gets the server URI.
        /// </summary>
        public Uri Uri => serverPreference.Uri;

        /// <summary>
        /// Gets the server name (hostname without protocol).
        /// </summary>
        public string Name => Uri.Authority;

        /// <summary>
        /// Gets the display name for UI. Prefers Description, falls back to Name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A null or empty description falls back to the URI authority, which keeps a
                // non-default port, e.g. host h on port 8443 gives "h:8443".
                if (!string.IsNullOrEmpty(Description))
                {
                    return Description;
                }
                return Name;
            }
        }

        /// <summary>
        /// Gets the server description.
        /// </summary>
        public string Description => serverPreference.Description;

        /// <summary>
        /// Command to wipe unauthenticated account data for this server.
        /// </summary>
        [RelayCommand]
        public void WipeUnauthenticatedAccount()
        {
            // Setting AnonymousPrompt back to true makes HasUnauthenticatedAccount false; the
            // change is saved before the binding is told.
            serverPreference.AnonymousPrompt = true;
            serverPreference.LastAnonymousUser = null;
            preference.SaveServer(serverPreference);

            // Update binding.
            RaisePropertyChanged(nameof(HasUnauthenticatedAccount));
        }

        /// <summary>
        /// Returns true if this server has unauthenticated account data (saved sessions/credentials).
        /// </summary>
        public bool HasUnauthenticatedAccount => !serverPreference.AnonymousPrompt;

        public ServerViewModel(IServerPreference serverPreference, IPreference preference, IGroupPolicies groupPolicies)
        {
            this.serverPreference = serverPreference;
            this.preference = preference;
            this.groupPolicies = groupPolicies;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public bool IsAutoConnectServer
        {
            get
            {
                // Precedence is the enforced policy URL, then the user's preference, then the
                // policy's default auto-connect URL; the first non-null one wins.
                var autoConnectServer = groupPolicies.EnforcedServerURL?.BuildHttpsUri() ??
                    preference.AutoConnectServer ??
                    groupPolicies.AutoConnectServerURL?.BuildHttpsUri();
                return autoConnectServer is not null && autoConnectServer == Uri;
            }
        }

        /// <summary>
        /// Called by the owning list after the auto-connect preference changes, since nothing else
        /// notifies this computed property.
        /// </summary>
        public void RefreshAutoConnect()
        {
            RaisePropertyChanged(nameof(IsAutoConnectServer));
        }
    }
}
