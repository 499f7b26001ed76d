/*
 * A Button whose automation peer reports it as a control and content element only while its
 * Visibility is Visible. Its children are exposed only in that state too. The button keeps the one
 * peer it creates. On IsVisibleChanged it raises property-changed events on that peer, so
 * automation clients re-read both flags.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace EvteTo.ViewClient.Utilities;

public class Button : System.Windows.Controls.Button
{
    /// <summary>
    /// Cached so the visibility handler can raise events on the same peer WPF handed to automation;
    /// it stays null until automation first asks for a peer.
    /// </summary>
    private ButtonAutomationPeer _peer;
    public Button()
    {
        IsVisibleChanged += AutomationButton_IsVisibleChanged;
    }

    private void AutomationButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Before any automation client has requested a peer there is nobody to notify, so nothing
        // is raised.
        if (_peer != null)
        {
            // Old and new values are the IsVisible booleans, used directly as the old and new
            // values of both automation flags.
            _peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.IsControlElementProperty, e.OldValue, e.NewValue);
            _peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.IsContentElementProperty, e.OldValue, e.NewValue);
        }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        if (_peer == null)
        {
            _peer = new ThisButtonAutomationPeer(this);
        }
        return _peer;
    }
}

/// <summary>
/// Peer that ties its control, content and children answers to the owner's Visibility property, so
/// a Collapsed or Hidden button drops out of the automation tree.
/// </summary>
internal class ThisButtonAutomationPeer : ButtonAutomationPeer
{
    public ThisButtonAutomationPeer(System.Windows.Controls.Button button)
        : base(button)
    {
    }

    protected override bool IsControlElementCore()
    {
        return Owner.Visibility == Visibility.Visible;
    }

    protected override bool IsContentElementCore()
    {
        return Owner.Visibility == Visibility.Visible;
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
        if (Owner.Visibility == Visibility.Visible)
        {
            return base.GetChildrenCore();
        }
        else
        {
            // An empty list hides any content inside the button, such as text or images, along
            // with the button itself.
            return new List<AutomationPeer>();
        }
    }
}
