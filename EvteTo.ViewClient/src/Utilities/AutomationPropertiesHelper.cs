/*
 * Attached Name and Format properties that build the element's UI Automation name. A change to
 * either value queues one update on the element's dispatcher. That update reads both current
 * values and writes the combined text to AutomationProperties.Name.
 */
using System.Windows;
using System.Windows.Automation;

namespace EvteTo.ViewClient.Utilities;

public class AutomationPropertiesHelper
{
    /// <summary>
    /// Defaults to an empty string. Used as the formatting argument when Format is set, and as the
    /// full name otherwise.
    /// </summary>
    public static readonly DependencyProperty NameProperty =
        DependencyProperty.RegisterAttached("Name", typeof(string), typeof(AutomationPropertiesHelper), new PropertyMetadata(string.Empty, OnNameChanged));

    /// <summary>
    /// Composite format string whose {0} takes the Name value. An empty Format means Name is used
    /// unchanged.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
        DependencyProperty.RegisterAttached("Format", typeof(string), typeof(AutomationPropertiesHelper), new PropertyMetadata(string.Empty, OnFormatChanged));

    public static string GetName(DependencyObject dp)
    {
        return (string)dp.GetValue(NameProperty);
    }

    public static void SetName(DependencyObject dp, string value)
    {
        dp.SetValue(NameProperty, value);
    }

    public static string GetFormat(DependencyObject dp)
    {
        return (string)dp.GetValue(FormatProperty);
    }

    public static void SetFormat(DependencyObject dp, string value)
    {
        dp.SetValue(FormatProperty, value);
    }

    private static void OnNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UpdateAutomationPropertiesName(d);
    }

    private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UpdateAutomationPropertiesName(d);
    }

    private static void UpdateAutomationPropertiesName(DependencyObject d)
    {
        // The update is deferred at Background priority and reads both properties only when it
        // runs. Setting Name and Format one after the other therefore still yields a name built
        // from both. A null element schedules nothing.
        d?.Dispatcher.InvokeAsync(() =>
        {
            string format = GetFormat(d);
            if (string.IsNullOrEmpty(format))
            {
                AutomationProperties.SetName(d, GetName(d));
            }
            else
            {
                // Example: Format "Close {0}" with Name "dialog" gives the automation name "Close
                // dialog".
                AutomationProperties.SetName(d, string.Format(format, GetName(d)));
            }
        }, System.Windows.Threading.DispatcherPriority.Background);
    }
}
