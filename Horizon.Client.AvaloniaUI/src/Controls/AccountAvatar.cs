/*
 * A button that shows the first letter of a user name. Each change to UserName makes
 * OnPropertyChanged recompute the read-only Initials property, which styles and templates can bind
 * to.
 */
using System;
using Avalonia;
using Avalonia.Controls;

namespace Horizon.Client.Controls;

public class AccountAvatar : Button
{
    #region Properties

    /// <summary>
    /// Pins the style key to AccountAvatar, so this control's theme also applies to subclasses.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(AccountAvatar);

    public static readonly StyledProperty<string> UserNameProperty =
        AvaloniaProperty.Register<AccountAvatar, string>(nameof(UserName));

    public string UserName
    {
        get => GetValue(UserNameProperty);
        set => SetValue(UserNameProperty, value);
    }

    public static readonly StyledProperty<string> InitialsProperty =
        AvaloniaProperty.Register<AccountAvatar, string>(nameof(Initials));

    public string Initials
    {
        get => GetValue(InitialsProperty);
        // The setter is private because Initials is only ever derived from UserName.
        private set => SetValue(InitialsProperty, value);
    }

    #endregion

    #region Implementation

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == UserNameProperty)
        {
            // Upper-cases the first character in the current culture, so "alice" gives "A". A null
            // or empty name clears Initials.
            Initials = string.IsNullOrEmpty(UserName) ? string.Empty : UserName.Substring(0, 1).ToUpper();
        }
    }

    #endregion
}
