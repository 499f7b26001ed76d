/*
 * Exposes the ScreenPicker control to UI automation as a list whose selection may hold several
 * items or none. The current selection is reported by walking the picker's realized item
 * containers and returning a peer for each selected ScreenPickerItem.
 */
using System.Collections.Generic;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Horizon.Client.Controls;

namespace Horizon.Client.Automation.Peers;

public class ScreenPickerAutomationPeer : ItemsControlAutomationPeer, ISelectionProvider
{
	public ScreenPickerAutomationPeer(ScreenPicker owner) : base(owner) { }

	public new ScreenPicker Owner => (ScreenPicker)base.Owner;

	protected override AutomationControlType GetAutomationControlTypeCore() =>
		AutomationControlType.List;

	protected override bool IsContentElementCore() => true;

	protected override bool IsControlElementCore() => true;

	// ISelectionProvider

	bool ISelectionProvider.CanSelectMultiple => true;

	bool ISelectionProvider.IsSelectionRequired => false;

	IReadOnlyList<AutomationPeer> ISelectionProvider.GetSelection()
	{
		var selection = new List<AutomationPeer>();

		// Only containers returned by GetRealizedContainers are checked, and any
		// non-ScreenPickerItem container is skipped.
		foreach (var item in Owner.GetRealizedContainers())
		{
			if (item is ScreenPickerItem pickerItem && pickerItem.IsSelected)
			{
				selection.Add(CreatePeerForElement(pickerItem));
			}
		}

		return selection;
	}
}
