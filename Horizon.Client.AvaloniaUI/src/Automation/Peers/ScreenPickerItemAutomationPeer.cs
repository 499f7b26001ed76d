/*
 * Exposes each ScreenPickerItem to automation as a list item that can be invoked and selected.
 * Invoke toggles the item. AddToSelection and RemoveFromSelection act only when the state would
 * change, while Select always writes. Every change goes through SetSelected, which updates
 * IsSelected and raises IsSelectedChangedEvent from the item. SelectionContainer resolves the
 * hosting ScreenPicker and returns its peer.
 */
using System;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.Primitives;
using Horizon.Client.Controls;

namespace Horizon.Client.Automation.Peers;

public class ScreenPickerItemAutomationPeer : ControlAutomationPeer, IInvokeProvider, ISelectionItemProvider
{
	public ScreenPickerItemAutomationPeer(ScreenPickerItem owner) : base(owner) { }

	public new ScreenPickerItem Owner => (ScreenPickerItem)base.Owner;

	protected override AutomationControlType GetAutomationControlTypeCore() =>
		AutomationControlType.ListItem;

	/// <summary>
	/// A non-empty ScreenLabel wins. A null or empty label falls back to the default control name.
	/// </summary>
	protected override string? GetNameCore()
	{
		if (!string.IsNullOrEmpty(Owner.ScreenLabel))
		{
			return Owner.ScreenLabel;
		}

		return base.GetNameCore();
	}

	protected override bool IsContentElementCore() => true;

	protected override bool IsControlElementCore() => true;

	// IInvokeProvider

	void IInvokeProvider.Invoke()
	{
		// A disabled item throws instead of doing nothing, so the automation client sees the
		// failure.
		if (!Owner.IsEnabled)
		{
			throw new InvalidOperationException("Cannot invoke a disabled item.");
		}

		ToggleSelection();
	}

	// ISelectionItemProvider

	bool ISelectionItemProvider.IsSelected => Owner.IsSelected;

	ISelectionProvider? ISelectionItemProvider.SelectionContainer
	{
		get
		{
			// An item not hosted by a ScreenPicker reports no container.
			if (ItemsControl.ItemsControlFromItemContainer(Owner) is not ScreenPicker host)
			{
				return null;
			}

			if (CreatePeerForElement(host) is ISelectionProvider provider)
			{
				return provider;
			}

			return null;
		}
	}

	void ISelectionItemProvider.AddToSelection()
	{
		if (Owner.IsSelected)
		{
			return;
		}

		SetSelected(true);
	}

	void ISelectionItemProvider.RemoveFromSelection()
	{
		if (!Owner.IsSelected)
		{
			return;
		}

		SetSelected(false);
	}

	/// <summary>
	/// This does not clear other selected items, so repeated calls can select several items.
	/// </summary>
	void ISelectionItemProvider.Select()
	{
		SetSelected(true);
	}

	private void ToggleSelection()
	{
		SetSelected(!Owner.IsSelected);
	}

	private void SetSelected(bool isSelected)
	{
		Owner.IsSelected = isSelected;
		// The event is raised after the property is set, so handlers read the new value. Select
		// raises it even when the item was already selected.
		Owner.RaiseEvent(new RoutedEventArgs(SelectingItemsControl.IsSelectedChangedEvent));
	}
}
