/*
 * Wraps a user name for display. The default user is shown through a localized format string.
 */
using Horizon.Client.Assets;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels
{
    public class UserNameViewModel : BindableBase
    {
        private readonly bool isDefault;

        public string UserName;

        public UserNameViewModel(string username, bool isDefault)
        {
            UserName = username;
            this.isDefault = isDefault;
        }

        public override string ToString()
        {
            // Only the display text changes; the UserName field keeps the raw value.
            return isDefault ? string.Format(Resources.DefaultUser_Format, UserName) : UserName;
        }
    }
}
