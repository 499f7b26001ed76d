using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.RecentList;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using Horizon.Client.SDK;

using Horizon.Client.Events;
using Horizon.Client.UI;
using Horizon.Client.Models;
using Avalonia.Controls;
using Horizon.Client.Assets;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls.Shapes;

namespace Horizon.Client.Platforms.Macos.Services;

/// <summary>
/// this is the service for recent list.
/// </summary>
public class RecentListService : IRecentListService
{
    private const string RECENT_REMOTE_DESKTOP_EXTENSION = "horizonvm";
    private const string RECENT_REMOTE_365DESKTOP_EXTENSION = "horizon365vm";
    private const string RECENT_REMOTE_APP_EXTENTION = "horizonapp";
    private readonly ILogger _logger;
    private readonly Horizon.Client.Platforms.Macos.Contracts.IRecentListItemsProvider recentListItemsProvider;
    private readonly IEventAggregator _eventAggregator;

    public RecentListService(ILoggerFactory loggerFactory, IRecentListItemsProvider recentListItemsProvider, IEventAggregator eventAggregator)
    {
        _logger = loggerFactory.GetLogger<RecentListService>();
        this.recentListItemsProvider = recentListItemsProvider;
        this._eventAggregator = eventAggregator;
    }

    /// <summary>
    /// NSSearchPathForDirectoriesInDomains(NSApplicationSupportDirectory, NSUserDomainMask);
    /// </summary>
    private string GetApplicationSupportDirectoryPath()
    {
        // Takes the first URL returned for the user domain, so this depends on GetUrls returning
        // at least one entry.
        return NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User)[0].Path!;
    }

    /// <summary>
    /// Application is tested before desktop, so an entitlement flagged as both gets the app
    /// extension; one flagged as neither logs an error and gets an empty extension.
    /// </summary>
    private string GetFileExtension(IHorizonEntitlement entitlement)
    {
        string fileExtension = string.Empty;
        if (entitlement.IsApplication)
        {
            fileExtension = RECENT_REMOTE_APP_EXTENTION;
        }
        else if (entitlement.IsDesktop)
        {
            fileExtension = RECENT_REMOTE_DESKTOP_EXTENSION;
            // Horizon365 desktops start with the plain desktop extension and are then switched to
            // the 365 one.
            if (entitlement.Source == HorizonEntitlementSource.Horizon365)
            {
                fileExtension = RECENT_REMOTE_365DESKTOP_EXTENSION;
            }
        }
        else
        {
            _logger.For().Error($"Fail to get file extension for recent item {{entitlementName}}, as it is neither a desktop nor application.", entitlement.Name);
        }
        return fileExtension;
    }

    private void Register(IHorizonEntitlement entitlement, IServer server)
    {
        string applicationSupportDirectoryPath = GetApplicationSupportDirectoryPath();
        string fileExtension = GetFileExtension(entitlement);
        // For example, an entitlement named "Office" on host "host1" that is an application gives
        // "Office (host1).horizonapp".
        string fileName = $"{entitlement.Name} ({server.Uri.Host}).{fileExtension}";
        string filePath = applicationSupportDirectoryPath + "/" + fileName;
        string schemeUri = "horizon-client://" + server.Uri.Host + "/" + entitlement.Id;
        IRecentListItem recentListItem = new RecentListItem(filePath, schemeUri);
        recentListItemsProvider.RegisterRecentItem(recentListItem);
    }

    public void SetUp()
    {
        _eventAggregator.GetEvent<SessionLaunchingEvent>().Subscribe((args) =>
        {
            IHorizonEntitlement entitlement = args.Entitlement;
            IServer server = args.Server;
            // Only the entitlement is null-checked; server is dereferenced in Register without a
            // check.
            if (entitlement == null)
            {
                _logger.For().Error("The entitlement {Entitlement} doesn't exist.", args.Entitlement);
                return;
            }
            // && binds tighter than ||, so this reads IsApplication || (IsDesktop &&
            // !IsCollaboration): the collaboration filter applies to desktops only.
            if (entitlement.IsApplication || entitlement.IsDesktop && !entitlement.IsCollaboration)
            {
                Register(entitlement, server);
            }
            else
            {
                _logger.For().Debug("Don't add the item with id '{Id}' to recent item list as it is neither a desktop nor application.", entitlement.Id);
            }
        }, ThreadOption.UIThread);
    }
}
