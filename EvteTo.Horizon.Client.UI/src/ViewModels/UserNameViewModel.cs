/*
 * Wraps a username for display, rendering it unchanged or, when marked as default, through the
 * localized "DefaultUser.Format" resource with the name as its argument.
 */
using Microsoft.Extensions.Localization;
using Prism.Mvvm;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    public class UserNameViewModel : BindableBase
    {
        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification.
        /// </summary>
        public string UserName;
        bool isDefault;
        IStringLocalizer localizer;

        public UserNameViewModel(string username, bool isDefault, IStringLocalizer localizer)
        {
            this.UserName = username;
            this.isDefault = isDefault;
            this.localizer = localizer;
        }

        /// <summary>
        /// ToString method, used for adding local username as string
        /// </summary>
        /// <returns>User Name Added string</returns>
        public override string ToString()
        {
            // Only the default entry is formatted; every other name is returned exactly as given.
            if (!isDefault)
            {
                return UserName;
            }
            return localizer["DefaultUser.Format", UserName];
        }
    }
}
