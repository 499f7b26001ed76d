/*
 * Supplies the settings pages with shared option lists for desktop layouts, resolutions, DPI
 * scalings and remote protocols, and maps saved preferences back to those option objects. Each
 * list is built on first read and then reused. Group policy takes precedence over the user's
 * session preference: when policy fixes a desktop layout, reads ignore the stored custom size and
 * writes are skipped. Entitlement view models come from factory delegates taken from the container
 * once, at construction. Layout and display changes are broadcast through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Localization;

using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.SDK;
using Horizon.Client.Contracts;

using Prism.Events;
using Prism.Ioc;

namespace Horizon.Client.Services;

public class EntitlementItemService : IEntitlementItemService
{
    private readonly IContainerExtension container;
    private readonly IStringLocalizer localizer;
    private readonly IEventAggregator eventAggregator;
    private readonly IGroupPolicies groupPolicies;
    private readonly Func<IHorizonEntitlement, IServer, EntitlementViewModel> entitlementViewResolver;
    private readonly Func<IHorizonEntitlement, IServer, EntitlementForFolderViewModel> entitlementForFolderViewResolver;

    /// <summary>
    /// Backing caches for the lazily built option lists; each stays null until its property is
    /// first read, and the same instances are returned after that.
    /// </summary>
    private List<IDesktopLayoutView> desktopLayouts;
    private List<IResolutionView> resolutions;
    private List<IDpiScalingView> scalings;
    private Dictionary<HorizonProtocol, IRemoteProtocolView> protocols;

    public IList<IDesktopLayoutView> FullDesktopLayouts
    {
        // Built once on first access: five fixed layouts, then one Windowed entry per custom size.
        // Order matters, because GetPreferredDesktopLayout falls back to the first entry
        // (WindowSmall) when nothing matches.
        get => desktopLayouts ??=
        [
            new DesktopLayoutViewModel(HorizonDesktopLayout.WindowSmall, localizer),
            new DesktopLayoutViewModel(HorizonDesktopLayout.Maximized, localizer),
            new DesktopLayoutViewModel(HorizonDesktopLayout.Fullscreen, localizer),
            new DesktopLayoutViewModel(HorizonDesktopLayout.MultiMonitor, localizer),
            new DesktopLayoutViewModel(HorizonDesktopLayout.FullscreenSingle, localizer),
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 640,
                CustomHeight = 480
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 800,
                CustomHeight = 600
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1024,
                CustomHeight = 768
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1280,
                CustomHeight = 720
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1280,
                CustomHeight = 800
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1280,
                CustomHeight = 1024
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1600,
                CustomHeight = 900
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1600,
                CustomHeight = 1200
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1920,
                CustomHeight = 1080
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 1920,
                CustomHeight = 1200
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 2048,
                CustomHeight = 1536
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 2560,
                CustomHeight = 1080
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 2560,
                CustomHeight = 1440
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 3840,
                CustomHeight = 2160
            },
            new DesktopLayoutViewModel(HorizonDesktopLayout.Windowed, localizer)
            {
                CustomWidth = 7680,
                CustomHeight = 4320
            }
        ];
    }

    /// <summary>
    /// Builds a new list of the Windowed entries on every read; the entries are the same cached
    /// objects as in FullDesktopLayouts, but the list itself is not cached.
    /// </summary>
    public IList<IDesktopLayoutView> CustomDesktopLayouts => FullDesktopLayouts.Where(d => d.DesktopLayout == HorizonDesktopLayout.Windowed).ToList();
    /// <summary>
    /// Same sizes in the same order as the Windowed layouts, preceded by a 0 by 0 entry; cached
    /// after the first read.
    /// </summary>
    public IList<IResolutionView> Resolutions => resolutions ??=
    [
        new ResolutionViewModel(0, 0, localizer),
        new ResolutionViewModel(640, 480, localizer),
        new ResolutionViewModel(800, 600, localizer),
        new ResolutionViewModel(1024, 768, localizer),
        new ResolutionViewModel(1280, 720, localizer),
        new ResolutionViewModel(1280, 800, localizer),
        new ResolutionViewModel(1280, 1024, localizer),
        new ResolutionViewModel(1600, 900, localizer),
        new ResolutionViewModel(1600, 1200, localizer),
        new ResolutionViewModel(1920, 1080, localizer),
        new ResolutionViewModel(1920, 1200, localizer),
        new ResolutionViewModel(2048, 1536, localizer),
        new ResolutionViewModel(2560, 1080, localizer),
        new ResolutionViewModel(2560, 1440, localizer),
        new ResolutionViewModel(3840, 2160, localizer),
        new ResolutionViewModel(7680, 4320, localizer)
    ];
    /// <summary>
    /// Values rise from 100 to 200 in steps of 25, then to 500 in steps of 50, after a leading 0
    /// entry; cached after the first read.
    /// </summary>
    public IList<IDpiScalingView> Scalings => scalings ??=
    [
        new DpiScalingViewModel(0, localizer),
        new DpiScalingViewModel(100, localizer),
        new DpiScalingViewModel(125, localizer),
        new DpiScalingViewModel(150, localizer),
        new DpiScalingViewModel(175, localizer),
        new DpiScalingViewModel(200, localizer),
        new DpiScalingViewModel(250, localizer),
        new DpiScalingViewModel(300, localizer),
        new DpiScalingViewModel(350, localizer),
        new DpiScalingViewModel(400, localizer),
        new DpiScalingViewModel(450, localizer),
        new DpiScalingViewModel(500, localizer)
    ];

    /// <summary>
    /// Holds only Blast and RDP. The dictionary indexer throws for a missing key, so
    /// CreateRemoteProtocolViews checks ContainsKey before indexing.
    /// </summary>
    private IDictionary<HorizonProtocol, IRemoteProtocolView> ProtocolMap => protocols ??= new()
    {
        { HorizonProtocol.Blast, new RemoteProtocolViewModel(HorizonProtocol.Blast, localizer) },
        { HorizonProtocol.RDP, new RemoteProtocolViewModel(HorizonProtocol.RDP, localizer) }
    };

    /// <summary>
    /// Copies the cached views into a new list on each read.
    /// </summary>
    public IList<IRemoteProtocolView> Protocols => ProtocolMap.Values.ToList();
    public IRemoteProtocolView BlastProtocol => ProtocolMap[HorizonProtocol.Blast];
    public IRemoteProtocolView RDPProtocol => ProtocolMap[HorizonProtocol.RDP];

    public EntitlementItemService(IContainerExtension container, IEventAggregator eventAggregator, IGroupPolicies groupPolicies, IStringLocalizer localizer)
    {
        this.container = container;
        this.localizer = localizer;
        this.eventAggregator = eventAggregator;
        this.groupPolicies = groupPolicies;
        // Both factories are resolved once here, so each CreateEntitlement...View call only
        // invokes the stored delegate.
        entitlementViewResolver = container.Resolve<Func<IHorizonEntitlement, IServer, EntitlementViewModel>>();
        entitlementForFolderViewResolver = container.Resolve<Func<IHorizonEntitlement, IServer, EntitlementForFolderViewModel>>();
    }

    public EntitlementViewModel CreateEntitlementView(IHorizonEntitlement entitlement, IServer server)
    {
        return entitlementViewResolver(entitlement, server);
    }

    public EntitlementForFolderViewModel CreateEntitlementForFolderView(IHorizonEntitlement entitlement, IServer server)
    {
        return entitlementForFolderViewResolver(entitlement, server);
    }

    public IDesktopLayoutView GetPreferredDesktopLayout(ISessionPreference preference)
    {
        // Policy wins over the preference, and a null preference falls back to MultiMonitor. For
        // example, with no policy and a preference of Windowed 1280 by 720, the lookup below
        // returns that Windowed entry.
        var layout = groupPolicies.DesktopLayout ?? preference?.DesktopLayout ?? HorizonDesktopLayout.MultiMonitor;
        // The stored custom size counts only when policy leaves the layout open. Under a policy
        // layout, or with a null preference, both sizes become 0, so the match needs an entry
        // whose custom size is 0 by 0.
        int customWidth = groupPolicies.DesktopLayout.HasValue ? 0 : preference?.CustomWidth ?? 0;
        int customHeight = groupPolicies.DesktopLayout.HasValue ? 0 : preference?.CustomHeight ?? 0;

        // Returns the first entry rather than null when nothing matches, for example when a stored
        // Windowed size of 1000 by 700 is not in the list.
        return FullDesktopLayouts.FirstOrDefault(d => d.DesktopLayout == layout && d.CustomWidth == customWidth && d.CustomHeight == customHeight) ?? FullDesktopLayouts.First();
    }

    public void SetPreferredDesktopLayout(IHorizonEntitlement entitlement, ISessionPreference preference, IDesktopLayoutView desktopLayout)
    {
        // Does nothing when policy fixes the layout or no layout is given; otherwise preference
        // must be non-null.
        if (!groupPolicies.DesktopLayout.HasValue && desktopLayout != null)
        {
            preference.DesktopLayout = desktopLayout.DesktopLayout;
            preference.CustomHeight = desktopLayout.CustomHeight;
            preference.CustomWidth = desktopLayout.CustomWidth;

            // Picking a Windowed entry resets the remembered last windowed size to 0 by 0; other
            // layouts leave it as it is.
            if (desktopLayout.DesktopLayout == HorizonDesktopLayout.Windowed)
            {
                preference.LastWindowedWidth = 0;
                preference.LastWindowedHeight = 0;
            }

            // Publishes the values just written, so subscribers receive the new layout and size.
            NotifyDesktopLayoutChanged(entitlement, preference);
        }
    }

    /// <summary>
    /// Reads the layout and size from the preference at call time, so code that edits the
    /// preference directly can call this to broadcast the change.
    /// </summary>
    public void NotifyDesktopLayoutChanged(IHorizonEntitlement entitlement, ISessionPreference preference)
    {
        eventAggregator
            .GetEvent<Events.DesktopLayoutChangedEvent>()
            .Publish(new Events.DesktopLayoutChangedEventArgs { Entitlement = entitlement, DesktopLayout = preference.DesktopLayout, CustomHeight = preference.CustomHeight, CustomWidth = preference.CustomWidth });
    }

    /// <summary>
    /// The event carries no payload; subscribers have to read any display state they need
    /// themselves.
    /// </summary>
    public void NotifyApplicationDisplayChanged()
    {
        eventAggregator
            .GetEvent<Events.ApplicationDisplayChangedEvent>()
            .Publish();
    }

    /// <summary>
    /// Skips protocols that are not in the map instead of throwing, and keeps the input order and
    /// any duplicates. The query is deferred and runs again on each enumeration.
    /// </summary>
    public IEnumerable<IRemoteProtocolView> CreateRemoteProtocolViews(IEnumerable<HorizonProtocol> protocols)
    {
        return protocols.Where(protocol => ProtocolMap.ContainsKey(protocol)).Select(protocol => ProtocolMap[protocol]);
    }
}
