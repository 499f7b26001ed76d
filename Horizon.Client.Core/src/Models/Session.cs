/*
 * Wraps one remote desktop or application session from the SDK and links it to the client's
 * services. The constructor chooses a per-farm preference for applications or a per-desktop
 * preference for desktops. It then forwards the SDK lifecycle events to the session service and
 * subscribes to display events, which are filtered by entitlement. Connect obtains the remote
 * connection, and later window and layout calls are passed to that connection when it exists.
 * Aggregator subscriptions are dropped on disconnect, while Dispose releases the SDK session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Models;

public class Session : ISession
{
    private readonly IServer server;
    private readonly ISessionConnectionService sessionConnectionService;
    private readonly IHotKeyService hotKeyService;
    private readonly ISessionService sessionService;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Tokens for the aggregator subscriptions made in AddEventHandlers; they are disposed and
    /// cleared on disconnect so the handlers stop receiving events.
    /// </summary>
    private List<SubscriptionToken> subscriptionTokens = [];
    private readonly IGroupPolicies groupPolicies;
    /// <summary>
    /// Null until Connect gets a connection from the connection service; every use goes through a
    /// null-conditional call.
    /// </summary>
    private ISessionConnection remoteConnection;
    private IHorizonSession session;
    private ISessionPreference sessionPreference;
    private bool disposed;
    /// <summary>
    /// Launch layout and monitors chosen for this desktop; a layout change event replaces the
    /// layout and clears the monitors.
    /// </summary>
    private HorizonDesktopLayout? launchDesktopLayout;
    private IList<int>? launchSelectedMonitors;

    public Session(
        IHorizonSession session,
        IServer server,
        IGroupPolicies groupPolicies,
        ISessionService sessionService,
        IEventAggregator eventAggregator,
        ISessionConnectionService sessionConnectionService)
    {
        this.session = session;
        this.server = server;
        this.eventAggregator = eventAggregator;
        this.sessionConnectionService = sessionConnectionService;
        this.groupPolicies = groupPolicies;
        this.sessionService = sessionService;
        // Must follow the assignment of this.session, because IsApplication reads it. Applications
        // look up their preference by origin id, desktops by session id.
        this.sessionPreference = this.IsApplication ? server.ServerPreference.GetFarm(session.OriginId) : server.ServerPreference.GetDesktop(session.Id);
        this.AddEventHandlers(session);
    }

    private void AddEventHandlers(IHorizonSession session)
    {
        // Resolution and DPI subscriptions are made for every session type; the handlers
        // themselves ignore applications, collaboration and other entitlements.
        this.subscriptionTokens.Add(this.eventAggregator.GetEvent<RemoteResolutionChangedEvent>().Subscribe(this.OnRemoteResolutionChanged, ThreadOption.UIThread));
        this.subscriptionTokens.Add(this.eventAggregator.GetEvent<RemoteDpiScalingChangedEvent>().Subscribe(this.OnRemoteDpiScalingChanged, ThreadOption.UIThread));

        // Only one of the two layout subscriptions is made, matching the session type.
        if (session.IsApplication)
        {
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<ApplicationDisplayChangedEvent>().Subscribe(this.OnApplicationDisplayChanged, ThreadOption.UIThread));
        }
        else
        {
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<DesktopLayoutChangedEvent>().Subscribe(this.OnDesktopLayoutChanged, ThreadOption.UIThread));
        }
        // Each lifecycle event informs the session service first and then the remote connection,
        // if there is one.
        session.Connected += () =>
        {
            sessionService.SessionConnected(this);
            remoteConnection?.OnConnected();
        };
        session.Disconnected += (error) =>
        {
            // Unsubscribes from aggregator events before the disconnect is reported; a null error
            // passes null on to both receivers.
            foreach (var eventToken in this.subscriptionTokens)
            {
                eventToken.Dispose();
            }

            this.subscriptionTokens.Clear();
            sessionService.SessionDisconnected(this, error?.Error);
            remoteConnection?.OnDisconnected(error?.Error);
        };
        session.Emptied += () =>
        {
            sessionService.SessionEmptied(this);
        };
        session.Connecting += () =>
        {
            sessionService.SessionConnecting(this);
        };
        session.Loading += () =>
        {
            sessionService.SessionLoading(this);
        };
    }

    private void OnDesktopLayoutChanged(DesktopLayoutChangedEventArgs args)
    {
        // Acts only for a desktop session when the event's entitlement is a desktop with this
        // session's id.
        if (!this.IsDesktop || args.Entitlement.IsApplication || args.Entitlement.Id != this.session.Id)
        {
            return;
        }

        this.launchDesktopLayout = args.DesktopLayout;
        this.launchSelectedMonitors = null;
        // Passes the event's custom size; the monitor argument is null, in line with the launch
        // monitors cleared above.
        this.remoteConnection?.OnDisplayLayoutChanged(args.DesktopLayout, args.CustomWidth, args.CustomHeight, null);
    }

    private void OnApplicationDisplayChanged()
    {
        if (!this.IsApplication)
        {
            return;
        }

        // Applications always get full-screen single layout with zero custom size.
        this.remoteConnection?.OnDisplayLayoutChanged(HorizonDesktopLayout.FullscreenSingle, 0, 0, null);
    }
    public string Id => this.session?.Id;

    public string Name => this.session?.Name;

    public IServer Server => this.server;

    public IHorizonSession HorizonSession => this.session;

    public IHorizonRemoteContext RemoteContext => this.HorizonSession.RemoteContext;

    public bool IsDesktop => this.session.IsDesktop;

    public bool IsApplication => this.session.IsApplication;

    public bool IsCollaboration => this.session.IsCollaboration;

    public bool CanReset => this.session.CanReset;

    public bool CanRestart => this.session.CanRestart;

    public HorizonProtocol Protocol => this.session.Protocol;

    public ISessionPreference Preference => this.sessionPreference;

    public HorizonDesktopLayout? LaunchDesktopLayout { get => this.launchDesktopLayout; set => this.launchDesktopLayout = value; }
    public IList<int> LaunchSelectedMonitors { get => this.launchSelectedMonitors; set => this.launchSelectedMonitors = value; }

    /// <summary>
    /// Builds a new list on each read; RemoteContext is dereferenced without a null check.
    /// </summary>
    public List<IHorizonRunningApplication> RunningApplications => [.. this.session.RemoteContext.RunningApplications];

    public bool AutoConnectUsbOnInsert
    {
        // Reads false and ignores writes when there is no remote context yet; the startup setting
        // below behaves the same way.
        get => this.session.RemoteContext?.AutoConnectUsbOnInsert ?? false;
        set
        {
            if (this.session.RemoteContext != null)
            {
                this.session.RemoteContext.AutoConnectUsbOnInsert = value;
            }
        }
    }

    public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList)
    {
        this.session.RemoteContext?.SetAutoConnectUsbDevicesOnInsert(vidpidList);
    }

    public bool AutoConnectUsbOnStartup
    {
        get => this.session.RemoteContext?.AutoConnectUsbOnStartup ?? false;
        set
        {
            if (this.session.RemoteContext != null)
            {
                this.session.RemoteContext.AutoConnectUsbOnStartup = value;
            }
        }
    }

    public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList)
    {
        this.session.RemoteContext?.SetAutoConnectUsbDevicesOnStartup(vidpidList);
    }

    /// <summary>
    /// True only after prelaunch and when the remote context has content to show; RemoteContext is
    /// read without a null check.
    /// </summary>
    public bool IsMeaningful { get => !this.InPrelaunchMode && this.RemoteContext.HasRemotableContent; }

    public bool InPrelaunchMode => this.HorizonSession.InPrelaunchMode;

    public int LogoffAfterDisconnectMins => this.session.LogoffAfterDisconnectMins;

    public bool IsForeverSession => this.session.IsForeverSession;

    public bool IsMultiLaunchMode => this.session.IsMultiLaunchMode;

    public bool IsActivated => this.session.IsActivated;

    /// <summary>
    /// Returns true when the connection service produced a connection, which later switch, minimize
    /// and layout calls are forwarded to.
    /// </summary>
    public bool Connect(IPreference preference)
    {
        this.remoteConnection = this.sessionConnectionService.Connect(this);
        return this.remoteConnection != null;
    }

    public void Disconnect()
    {
        this.session?.Disconnect();
    }

    public string GetJumpListIconWithPath()
    {
        // Matches entitlements by name, not id, and takes the first match; returns an empty string
        // when none matches.
        var thisEntitlement = this.Server.GetEntitlements().FirstOrDefault(e => e.Name == this.Name);
        return thisEntitlement == null ? string.Empty : thisEntitlement.JumpListIconPath;
    }

    private void OnRemoteResolutionChanged(RemoteResolutionChangedEventArgs args)
    {
        // Ignores application and collaboration entitlements and any other session's id, so only
        // this desktop's resolution changes.
        if (args.Entitlement.IsApplication || args.Entitlement.IsCollaboration || args.Entitlement.Id != this.session.Id)
        {
            return;
        }

        this.RemoteContext?.RemoteResolutionChanged(args.Width, args.Height);
    }

    private void OnRemoteDpiScalingChanged(RemoteDpiScalingChangedEventArgs args)
    {
        if (args.Entitlement.IsApplication || args.Entitlement.IsCollaboration || args.Entitlement.Id != this.session.Id)
        {
            return;
        }

        this.RemoteContext?.RemoteDpiScalingChanged(args.DPI);
    }

    public void Dispose()
    {
        this.Dispose(true);
    }

    /// <summary>
    /// Releases the wrapped SDK session once; later calls return at the disposed check.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            // Dispose managed objects.
            this.session?.Dispose();
        }

        this.disposed = true;
    }

    /// <summary>
    /// Window operations go through the remote connection and do nothing before Connect succeeds.
    /// </summary>
    public void SwitchTo()
    {
        this.remoteConnection?.OnSwitchTo();
    }

    public void Minimize()
    {
        this.remoteConnection?.OnMinimize();
    }

    /// <summary>
    /// Session control calls go straight to the SDK session and are skipped when it is null.
    /// </summary>
    public void SetActivated(bool activated)
    {
        this.session?.SetActivated(activated);
    }

    public void Logoff()
    {
        this.session?.Logoff();
    }

    public void Reset()
    {
        this.session?.Reset();
    }

    public void Restart()
    {
        this.session?.Restart();
    }
}
