/*
 * Keeps the Windows taskbar jump list filled with recently used servers, desktops and
 * applications, which are stored in three preference lists, and rebuilds the whole jump list from
 * those lists whenever one changes. SetUp queues work on the caller's synchronization context. If
 * group policy disables jump lists, that work detaches the list. Otherwise it clears the list,
 * hooks the rejected and user-removed handlers, loads the stored items and subscribes to
 * server-connected and session-launching events. Each event moves its item to the front of its
 * category, capped at five items, and re-applies every category; rejected or removed items are
 * pruned from the stored lists.
 */
using System.Diagnostics;

using Avalonia;

using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.Platforms.Windows.Preferences;
using Horizon.Client.Platforms.Windows.Services.Jumplist;
using Horizon.Client.SDK;

using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

using Prism.Events;

using Windows.Win32;

using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Platforms.Windows.Services;

public class JumpListService : IRecentListService
{
	/// <summary>
	/// Caps each category at the newest item plus up to four older ones.
	/// </summary>
	private const int MaxItemNumInEachCategory = 5;

	private Application current = Application.Current;

	private readonly IPreference preference;

	private readonly IJumpListItemProvider preferenceWithJumpList;

	private readonly IEventAggregator eventAggregator;

	/// <summary>
	/// Stays true unless the constructor finds an explicit EnableJumplist value in group policy.
	/// </summary>
	private bool jumplistEnabledInGpo = true;

	private readonly IGroupPolicies groupPolicies;

	private readonly IStringLocalizer localizer;

	private readonly ILogger logger;

	/// <summary>
	/// Reasons are read at the same index as the rejected item; the item is then pruned from the
	/// stored lists so later rebuilds do not re-add it.
	/// </summary>
	private void JumpItemsRejectedEventHandler(object? s, JumpItemsRejectedEventArgs e)
	{
		for (var i = 0; i < e.RejectedItems?.Count; i++)
		{
			logger.For().Error("The jump item {Title} was rejected due to reason: {RejectionReason}", (e.RejectedItems[i] as JumpTask).Title, RejectedReasonToString(e.RejectionReasons?[i]));
		}

		FilterOutInvalidItemsFromPrefs(e.RejectedItems);
	}

	/// <summary>
	/// Pruning the stored lists keeps an item the user removed from coming back on the next
	/// rebuild.
	/// </summary>
	private void JumpItemsRemovedByUserEventHandler(object? s, JumpItemsRemovedEventArgs e)
	{
		e.RemovedItems?.ToList().ForEach(item => logger.For().Error("The jump item {Title} was removed.", (item as JumpTask).Title));

		FilterOutInvalidItemsFromPrefs(e.RemovedItems);
	}

	/// <summary>
	/// This is the only caller that passes registerEventHandlers true, so the handlers are attached
	/// before the stored items are first applied.
	/// </summary>
	private void BuildJumpListRelatedStuff()
	{
		// Clean all the items in the jump list.
		this.ResetJumpList(registerEventHandlers: true);

		// Load from the prefs to add the recent items into the recent list.
		this.AddAllItemsFromPrefsToJumpList();

		// Register events to populate the app entitlement to jump lists.
		eventAggregator.GetEvent<ServerConnectedEvent>().Subscribe(server =>
		{
			// Servers are matched by name, ignoring case, so reconnecting to a known server moves
			// it to the front instead of duplicating it.
			this.preferenceWithJumpList.BrokerJumpList = GenerateNewListWithItemName(this.preferenceWithJumpList.BrokerJumpList, new BrokerJumpListItem(server));

			this.AddAllItemsFromPrefsToJumpList();
		}, ThreadOption.UIThread);

		eventAggregator.GetEvent<SessionLaunchingEvent>().Subscribe(args =>
		{
			var entitlement = args.Entitlement;

			if (entitlement is null)
			{
				logger.For().Error("The entitlement {Entitlement} doesn't exist.", args.Entitlement);
				return;
			}
			if (entitlement.IsApplication)
			{
				// Applications and desktops are matched by the id parsed from their launch
				// arguments, not by name.
				this.preferenceWithJumpList.ApplicationJumpList = GenerateNewListWithItemId(this.preferenceWithJumpList.ApplicationJumpList, new ApplicationJumpListItem(args.Server, entitlement.Name, entitlement.Id, entitlement.JumpListIconWithPath));
			}
			else if (entitlement.IsDesktop && !entitlement.IsCollaboration)
			{
				// For example, a windowed desktop sized 1280 by 720 is labelled "1280x720"; any
				// other layout uses its enum name.
				var desktopLayout = entitlement.DesktopLayout.ToString();
				if (entitlement.DesktopLayout == HorizonDesktopLayout.Windowed)
				{
					desktopLayout = $"{entitlement.ViewSize.Width}x{entitlement.ViewSize.Height}";
				}

				this.preferenceWithJumpList.DesktopJumpList = GenerateNewListWithItemId(this.preferenceWithJumpList.DesktopJumpList, new DesktopJumpListItem(args.Server, entitlement.Name, entitlement.Id, entitlement.PreferredProtocol.ToString().ToUpper(), desktopLayout, entitlement.JumpListIconWithPath));
			}
			else
			{
				// Collaboration desktops and other entitlement types end up here and leave both
				// the stored lists and the jump list unchanged.
				logger.For().Debug("Don't add the item with id '{Id}' to jump list as it is neither a desktop nor application.", entitlement.Id);
				return;
			}

			this.AddAllItemsFromPrefsToJumpList();
		}, ThreadOption.UIThread);
	}

	/// <summary>
	/// Server entries are matched by lower-cased title, while desktops and applications are matched
	/// by lower-cased launch id, so each category is pruned by its own key.
	/// </summary>
	private void FilterOutInvalidItemsFromPrefs(IList<JumpItem>? invalidItemList)
	{
		if (invalidItemList is null || !invalidItemList.Any()) return;

		var invalidHashList = new HashSet<string>(invalidItemList.Select(invalidItem => ((invalidItem as JumpTask).Title.ToLower())));

		this.preferenceWithJumpList.BrokerJumpList = this.preferenceWithJumpList.BrokerJumpList.Where(x => !invalidHashList.Contains(x.Name.ToLower())).ToList();

		// Arguments that do not form an absolute URI give an empty id, which matches every stored
		// item whose id is also empty.
		invalidHashList = new HashSet<string>(invalidItemList.Select(invalidItem => this.GetLaunchItemIdFromJumpListItem((invalidItem as JumpTask)?.Arguments)?.ToLower()));

		this.preferenceWithJumpList.DesktopJumpList = this.preferenceWithJumpList.DesktopJumpList?.Where(item => !invalidHashList.Contains(this.GetLaunchItemIdFromJumpListItem(item.Arguments)?.ToLower())).ToList();
		this.preferenceWithJumpList.ApplicationJumpList = this.preferenceWithJumpList.ApplicationJumpList?.Where(item => !invalidHashList.Contains(this.GetLaunchItemIdFromJumpListItem(item.Arguments)?.ToLower())).ToList();
	}

	/// <summary>
	/// The item name fills the {0} placeholder in descFormat, and category sets the custom heading
	/// the task is listed under.
	/// </summary>
	private static JumpTask CreateJumpTask(IJumpListItem item, string descFormat, string category)
	{
		return new JumpTask
		{
			Title = item.Name,
			Arguments = item.Arguments,
			Description = string.Format(descFormat, item.Name),
			CustomCategory = category,
			IconResourcePath = item.IconPath,
		};
	}

	/// <summary>
	/// The list is rebuilt from scratch each time: it is cleared, then applications, desktops and
	/// servers are added in that order, and a single Apply publishes them.
	/// </summary>
	private void AddAllItemsFromPrefsToJumpList()
	{
		// Clean the items in the jump list.
		this.ResetJumpList();

		var jumplist = JumpList.GetJumpList(this.current);

		// Add the application items.
		jumplist.JumpItems.AddRange(this.preferenceWithJumpList.ApplicationJumpList.Select(a => CreateJumpTask(a, (string)localizer["JumpListItemDesc.Text"], (string)localizer["RecentApplications.Text"])));

		// Add the desktop items.
		jumplist.JumpItems.AddRange(this.preferenceWithJumpList.DesktopJumpList.Select(d => CreateJumpTask(d, (string)localizer["JumpListItemDesc.Text"], (string)localizer["RecentDesktops.Text"])));

		// Add the broker items.
		jumplist.JumpItems.AddRange(this.preferenceWithJumpList.BrokerJumpList.Select(b => CreateJumpTask(b, (string)localizer["JumpListItemDesc.Text"], (string)localizer["RecentServers.Text"])));

		jumplist.Apply();
	}

	/// <summary>
	/// Example: old [A,B,C,D,E] and new b give [b,A,C,D,E], because B matches ignoring case and the
	/// loop stops at five items.
	/// </summary>
	private static List<IJumpListItem> GenerateNewListWithItemName(IEnumerable<IJumpListItem> oldJumpList, IJumpListItem newItem)
	{
		var newJumplist = new List<IJumpListItem>();

		newJumplist.Add(newItem);

		foreach (var item in oldJumpList)
		{
			if (newJumplist.Count >= MaxItemNumInEachCategory) break;

			if (string.Compare(newItem.Name, item.Name, StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				newJumplist.Add(item);
			}
		}

		return newJumplist;
	}

	/// <summary>
	/// Ids are compared ordinally, so case matters, unlike the server name match; older items
	/// sharing the new item's id are dropped.
	/// </summary>
	private List<IJumpListItem> GenerateNewListWithItemId(IEnumerable<IJumpListItem> oldJumpList, IJumpListItem newItem)
	{
		var newJumplist = new List<IJumpListItem>();

		newJumplist.Add(newItem);

		var newItemId = this.GetLaunchItemIdFromJumpListItem(newItem.Arguments);

		foreach (var item in oldJumpList)
		{
			if (newJumplist.Count >= MaxItemNumInEachCategory) break;

			var id = this.GetLaunchItemIdFromJumpListItem(item.Arguments);
			if (id is null) continue;

			if (string.Compare(newItemId, id, StringComparison.Ordinal) != 0)
			{
				newJumplist.Add(item);
			}
		}

		return newJumplist;
	}

	/// <summary>
	/// Parses the canonicalized arguments as a URI and returns the absolute URI's local path
	/// without its leading slash. Unparseable or relative arguments return an empty string.
	/// </summary>
	private string GetLaunchItemIdFromJumpListItem(string itemArguments)
	{
		var success = Uri.TryCreate(itemArguments.CanonicalizeUserInfo(out _), UriKind.RelativeOrAbsolute, out var resultUri);
		if (!success)
		{
			this.logger.For().Error("Failed to create the Uri from '{itemArguments}'.", itemArguments);
			return string.Empty;
		}

		if (!resultUri.IsAbsoluteUri)
		{
			return string.Empty;
		}

		// LocalPath of an absolute URI starts with "/", so slicing from index 1 drops it; a path
		// of "/" yields an empty id.
		var resultId = resultUri.LocalPath;
		return resultId[1..resultId.Length];
	}

	/// <summary>
	/// Remove all the jump items from the list to make sure the item is unique in each category.
	/// </summary>
	private void ResetJumpList(bool registerEventHandlers = false)
	{
		// A list is attached on first use so the GetJumpList call that follows returns a usable
		// list.
		if (JumpList.GetJumpList(this.current) is null)
		{
			JumpList.SetJumpList(this.current, new JumpList());
		}

		var jumpList = JumpList.GetJumpList(this.current);

		if (registerEventHandlers)
		{
			jumpList.JumpItemsRemovedByUser += JumpItemsRemovedByUserEventHandler;
			jumpList.JumpItemsRejected += JumpItemsRejectedEventHandler;
		}
		// Applying right after Clear publishes an empty list before any callers re-add items.
		jumpList.JumpItems.Clear();
		jumpList.Apply();
	}

	/// <summary>
	/// A null reason, which happens when RejectionReasons is absent, falls through to "Unknown
	/// reason."
	/// </summary>
	private static string RejectedReasonToString(JumpItemRejectionReason? reason)
	{
		return reason switch
		{
			JumpItemRejectionReason.InvalidItem => "It was invalid for a jump list.",
			JumpItemRejectionReason.NoRegisteredHandler => "The program was not registered to handle the file extension.",
			JumpItemRejectionReason.RemovedByUser => "The user had explicitly removed it since the last time a JumpList was applied.",
			_ => "Unknown reason.",
		};
	}

	/// <summary>
	/// Returns at once, and the jump list work runs later.
	/// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
	/// synchronization context, so this must be called from one that has it.
	/// </summary>
	public void SetUp()
	{
		this.SetUpAsync();
	}

// AsyncVoidMethod warning is only valid for C# 7, remove this line if subprojects upgrade to C# 8.
#pragma warning disable AsyncVoidMethod
	private async void SetUpAsync()
#pragma warning restore AsyncVoidMethod
	{
		// Running on the caller's context keeps JumpList access on that thread, and
		// ConfigureAwait(true) resumes there.
		await Task.Factory.StartNew(() =>
		{
			// Clear the jump list and remove the given one.
			if (!this.jumplistEnabledInGpo)
			{
				// Setting null detaches any jump list from the application, so policy-disabled
				// clients show none.
				JumpList.SetJumpList(current, null);
				return;
			}

			this.BuildJumpListRelatedStuff();
		}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
		.ConfigureAwait(true);
	}

	public JumpListService(IApplication app, IGroupPolicies groupPolicies, IEventAggregator eventAggregator, IPreference preference, IJumpListItemProvider preferenceWithJumpList, ILoggerFactory loggerFactory, IStringLocalizer localizer)
	{
		this.groupPolicies = groupPolicies;
		this.preference = preference;
		this.preferenceWithJumpList = preferenceWithJumpList;
		this.logger = loggerFactory.GetLogger<JumpListService>();
		this.eventAggregator = eventAggregator;
		this.localizer = localizer;
		// Without an explicit policy value, jump lists stay enabled.
		if (groupPolicies.EnableJumplist.HasValue)
		{
			this.jumplistEnabledInGpo = groupPolicies.EnableJumplist.Value;
		}

		// Start a Jump List explicitly
		var hResult = PInvoke.SetCurrentProcessExplicitAppUserModelID(app.UserModelId);
		// A nonzero HRESULT is only logged in hex; construction goes on.
		if (hResult.Value is not 0)
		{
			logger.For().Error("Failed to set the user model ID as {AppUserModelID} with error 0x{error:X}.", app.UserModelId, hResult.Value);
		}
	}
}
