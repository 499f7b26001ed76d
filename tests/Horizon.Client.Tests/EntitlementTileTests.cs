using System.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Models.Requests;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Xunit;

namespace Horizon.Client.Tests;

public class EntitlementTileTests
{
    private static (EntitlementViewModel Tile, IHorizonEntitlement Entitlement, Fake<IServer> Server, Fake<IServerService> ServerService, Fake<IGroupPolicies> Policies, IEventAggregator Events) CreateTile()
    {
        var entitlement = Fake<IHorizonEntitlement>.Create(("Id", "desktop-1"), ("Name", "Desktop 1"));
        var server = Fake<IServer>.Create(("LookupEntitlement", entitlement));
        var serverService = Fake<IServerService>.Create();
        var policies = Fake<IGroupPolicies>.Create();
        var events = new EventAggregator();
        var tile = new EntitlementViewModel(entitlement, server, serverService, events, policies, NullLogger.Instance,
            Fake<IEntitlementItemService>.Create(), Fake<IServerSettingsService>.Create());
        return (tile, entitlement, Fake<IServer>.Of(server), Fake<IServerService>.Of(serverService), Fake<IGroupPolicies>.Of(policies), events);
    }

    [Fact]
    public void LaunchQueuesAManualLaunchThatLaunchesTheTilesEntitlement()
    {
        var (tile, entitlement, server, serverService, _, events) = CreateTile();
        IServer? woken = null;
        events.GetEvent<EntitlementRequestEvent>().Subscribe(s => woken = s, ThreadOption.PublisherThread, true);

        tile.LaunchCommand.Execute();

        // The request goes to the server's scheduler as a manual launch, and the scheduler is woken.
        var action = Assert.Single(server.Calls, c => c.Name == nameof(IServer.RequestEntitlementAction)).Args[0];
        var request = Assert.IsType<EntitlementLaunchRequest>(action);
        Assert.Equal("desktop-1", request.Entitlement);
        Assert.Null(request.ParametricPreference);
        Assert.False(request.HighPriority);
        Assert.NotNull(woken);

        // Run as the scheduler would: the server is asked to launch this entitlement.
        Assert.True(request.Execute(woken!));
        var launch = Assert.Single(server.Calls, c => c.Name == nameof(IServer.RequestLaunch));
        Assert.Same(entitlement, launch.Args[0]);
        Assert.Contains(serverService.Calls, c => c.Name == nameof(IServerService.ShowClient));
    }

    [Fact]
    public void FavouriteFlipsTheEntitlementsFlagUnlessPolicyHidesFavourites()
    {
        var (tile, entitlement, _, _, policies, _) = CreateTile();
        var changed = new List<string?>();
        ((INotifyPropertyChanged)tile).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        tile.ToggleFavoriteCommand.Execute();
        Assert.True(entitlement.IsFavorite);
        Assert.Equal([nameof(EntitlementViewModel.IsFavorite)], changed);

        policies.Values[nameof(IGroupPolicies.HideFavoriteInToolbar)] = (bool?)true;
        tile.ToggleFavoriteCommand.Execute();
        Assert.True(entitlement.IsFavorite);
    }

    [Fact]
    public void MultiLaunchChoiceIsSavedInTheFarmOnlyWhereTheAppsModeAllowsAChange()
    {
        var (tile, entitlement, server, _, _, _) = CreateTile();
        var farm = Fake<ISessionPreference>.Create();
        var fakeFarm = Fake<ISessionPreference>.Of(farm);
        server.Values[nameof(IServer.ServerPreference)] = Fake<IServerPreference>.Create((nameof(IServerPreference.GetFarm), farm));
        var fakeEntitlement = Fake<IHorizonEntitlement>.Of(entitlement);
        fakeEntitlement.Values[nameof(IHorizonEntitlement.IsApplication)] = true;
        fakeEntitlement.Values[nameof(IHorizonEntitlement.AppMultiSessionMode)] = HorizonAppMultiSessionMode.Disabled;

        tile.IsMultiLaunchEnabled = true;
        Assert.False(entitlement.IsMultiLaunchMode);
        Assert.Empty(fakeFarm.Calls);

        fakeEntitlement.Values[nameof(IHorizonEntitlement.AppMultiSessionMode)] = HorizonAppMultiSessionMode.DefaultOff;
        tile.IsMultiLaunchEnabled = true;
        Assert.True(entitlement.IsMultiLaunchMode);
        var saved = Assert.Single(fakeFarm.Calls, c => c.Name == nameof(ISessionPreference.SetMultiSessionEnabled));
        Assert.Equal(["desktop-1", true], saved.Args);
    }
}
