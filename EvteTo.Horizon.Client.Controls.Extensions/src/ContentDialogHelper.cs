/*
 * Adds an attached CloseCommand property for a ModernWpf ContentDialog. Assigning a command
 * subscribes a handler to the dialog's Closed event, and that handler executes the command with
 * the dialog as its parameter.
 */
using System.Windows;
using System.Windows.Input;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public class ContentDialogHelper
    {
        public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.RegisterAttached("CloseCommand", typeof(ICommand), typeof(ContentDialogHelper),
                new PropertyMetadata(null, new PropertyChangedCallback(OnCloseCommandChanged)));
        public static ICommand GetCloseCommand(DependencyObject dp)
        {
            return (ICommand)dp.GetValue(CloseCommandProperty);
        }

        public static void SetCloseCommand(DependencyObject dp, ICommand value)
        {
            dp.SetValue(CloseCommandProperty, value);
        }

        private static void OnCloseCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not ContentDialogs are ignored.
            if (d is not ContentDialog dialog) return;
            // Only non-null commands subscribe. Setting null or a new command removes no earlier
            // handler, so every command assigned before still runs on close. CanExecute is not
            // consulted.
            if (e.NewValue is ICommand command)
            {
                dialog.Closed += (_, _) =>
                {
                    command.Execute(dialog);
                };
            }
        }
    }
}
