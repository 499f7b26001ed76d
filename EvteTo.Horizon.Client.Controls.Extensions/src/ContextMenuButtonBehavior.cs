using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace EvteTo.Horizon.Client.Controls.Extensions;

/// <summary>
/// Opens the context menu of another element below the attached button, optionally with its right
/// edge lined up with the button's right edge.
/// </summary>
public class ContextMenuButtonBehavior : Behavior<Button>
{
    public static readonly DependencyProperty ContextMenuOwnerProperty =
        DependencyProperty.Register("ContextMenuOwner", typeof(FrameworkElement),
            typeof(ContextMenuButtonBehavior),
            new PropertyMetadata(null));

    public static readonly DependencyProperty AlignRightProperty = DependencyProperty.Register(
        "AlignRight", typeof(bool), typeof(ContextMenuButtonBehavior), new PropertyMetadata(false));

    private Button button;

    public FrameworkElement ContextMenuOwner
    {
        get => GetValue(ContextMenuOwnerProperty) as FrameworkElement;
        set => SetValue(ContextMenuOwnerProperty, value);
    }

    public bool AlignRight
    {
        get => (bool)GetValue(AlignRightProperty);
        set => SetValue(AlignRightProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        button = AssociatedObject;

        if (button != null)
        {
            // The owner and its menu are checked only once, on attach; a button with no menu is
            // hidden and never gets a click handler.
            if (ContextMenuOwner?.ContextMenu == null)
            {
                button.Visibility = Visibility.Collapsed;
            }
            else
            {
                button.Click += OpenContextMenu;
            }
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        if (button != null)
        {
            button.Click -= OpenContextMenu;
        }
    }

    private void OpenContextMenu(object sender, RoutedEventArgs e)
    {
        // Read again on each click so the menu the owner has at that moment is used.
        var contextMenu = ContextMenuOwner?.ContextMenu;

        if (contextMenu != null)
        {
            // Pinned to the button each time because the menu belongs to the owner and would
            // otherwise open at its own placement.
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            if (AlignRight)
            {
                // We need to align the context menu to the right of the button.
                // To do this we need to find the width of the button and the
                // width of the context menu when it is opened, so we set up an
                // event handler for the context menu when it is opened.
                contextMenu.HorizontalOffset = 0;

                void OnContextMenuOpened(object menuSender, RoutedEventArgs menuArgs)
                {
                    // Unsubscribes first so the handler runs once per opening and handlers do not
                    // build up across clicks.
                    contextMenu.Opened -= OnContextMenuOpened;
                    // Example: a 40 wide button and a 120 wide menu give an offset of -80,
                    // shifting the menu left so the right edges meet.
                    contextMenu.HorizontalOffset = button.ActualWidth - contextMenu.ActualWidth;
                }

                contextMenu.Opened += OnContextMenuOpened;
            }

            contextMenu.IsOpen = true;
        }
    }
}
