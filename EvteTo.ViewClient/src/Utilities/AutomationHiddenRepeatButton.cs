/*
 * Hides a repeat button from UI Automation: its peer says it is neither a control nor a content
 * element and has no children. Automation clients walking the control or content view skip the
 * button and whatever it contains.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace EvteTo.ViewClient.Utilities;

public class AutomationHiddenRepeatButton : RepeatButton
{
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new AutomationHiddenRepeatButtonAutomationPeer(this);
    }
}

internal class AutomationHiddenRepeatButtonAutomationPeer : RepeatButtonAutomationPeer
{
    public AutomationHiddenRepeatButtonAutomationPeer(RepeatButton button)
        : base(button)
    {
    }

    protected override bool IsControlElementCore()
    {
        return false;
    }

    protected override bool IsContentElementCore()
    {
        return false;
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
        return new List<AutomationPeer>();
    }
}
