using System.Runtime.InteropServices;
using System.Security;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Horizon.Client.Markups;

/// <summary>
/// Keeps a text box's text in a <see cref="SecureString"/> both ways while enabled. Each edit
/// hands out a new instance, so a view model may dispose the one it is replacing.
/// </summary>
public static class SecurePasswordHelper
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<TextBox, bool>("IsEnabled", typeof(SecurePasswordHelper));

    public static readonly AttachedProperty<SecureString?> PasswordProperty =
        AvaloniaProperty.RegisterAttached<TextBox, SecureString?>("Password", typeof(SecurePasswordHelper), defaultBindingMode: BindingMode.TwoWay);

    private static bool updating;

    static SecurePasswordHelper()
    {
        IsEnabledProperty.Changed.AddClassHandler<TextBox>(OnIsEnabledChanged);
        PasswordProperty.Changed.AddClassHandler<TextBox>(OnPasswordChanged);
    }

    public static bool GetIsEnabled(TextBox element) => element.GetValue(IsEnabledProperty);

    public static void SetIsEnabled(TextBox element, bool value) => element.SetValue(IsEnabledProperty, value);

    public static SecureString? GetPassword(TextBox element) => element.GetValue(PasswordProperty);

    public static void SetPassword(TextBox element, SecureString? value) => element.SetValue(PasswordProperty, value);

    private static void OnIsEnabledChanged(TextBox textBox, AvaloniaPropertyChangedEventArgs e)
    {
        textBox.TextChanged -= OnTextChanged;
        if (e.NewValue is true)
        {
            textBox.TextChanged += OnTextChanged;
        }
    }

    private static void OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (updating || sender is not TextBox textBox)
        {
            return;
        }

        var password = new SecureString();
        foreach (var c in textBox.Text ?? string.Empty)
        {
            password.AppendChar(c);
        }

        updating = true;
        try
        {
            textBox.SetCurrentValue(PasswordProperty, password);
        }
        finally
        {
            updating = false;
        }
    }

    private static void OnPasswordChanged(TextBox textBox, AvaloniaPropertyChangedEventArgs e)
    {
        if (updating || !GetIsEnabled(textBox))
        {
            return;
        }

        updating = true;
        try
        {
            textBox.SetCurrentValue(TextBox.TextProperty, ToText(e.NewValue as SecureString));
        }
        finally
        {
            updating = false;
        }
    }

    private static string ToText(SecureString? password)
    {
        if (password is null || password.Length == 0)
        {
            return string.Empty;
        }

        var text = Marshal.SecureStringToGlobalAllocUnicode(password);
        try
        {
            return Marshal.PtrToStringUni(text, password.Length);
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(text);
        }
    }
}
