/*
 * Adds two Objective-C methods to NSAccessibilityElement through a category, so elements can
 * report and carry out the standard press, increment, decrement and show-menu actions. The list of
 * action names is built from the perform selectors each element allows, and an incoming action
 * name is routed to the matching perform method.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace MacAccessibility;

[Category(typeof(NSAccessibilityElement))]
public static class MacAccessibilityFix
{
    [Export("accessibilityActionNames")]
    internal static NSString[] GetAccessibilityActionNames(this NSAccessibilityElement self)
    {
        var actions = new List<NSString>();
        
        // Each name is listed only when the element allows its perform selector, so an element
        // that allows none returns an empty array.
        if (Allows(self, "accessibilityPerformPress"))
            actions.Add(new NSString("AXPress"));

        if (Allows(self, "accessibilityPerformIncrement"))
            actions.Add(new NSString("AXIncrement"));

        if (Allows(self, "accessibilityPerformDecrement"))
            actions.Add(new NSString("AXDecrement"));

        if (Allows(self, "accessibilityPerformShowMenu"))
            actions.Add(new NSString("AXShowMenu"));

        return actions.ToArray();
    }

    [Export("accessibilityPerformAction:")]
    internal static void PerformAccessibilityAction(this NSAccessibilityElement self, NSString action)
    {
        // Any action name other than these four is ignored without error.
        switch (action.ToString())
        {
            case "AXPress":
                self.AccessibilityPerformPress();
                break;
            case "AXIncrement":
                self.AccessibilityPerformIncrement();
                break;
            case "AXDecrement":
                self.AccessibilityPerformDecrement();
                break;
            case "AXShowMenu":
                self.AccessibilityPerformShowMenu();
                break;
        }
    }

    static bool Allows(NSAccessibilityElement self, string selector)
    {
        return self.IsAccessibilitySelectorAllowed(new Selector(selector));
    }
}
