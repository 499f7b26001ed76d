/*
 * Tests EntitlementViewModel against fakes. CreateTile builds a fake entitlement with Id desktop-1
 * and a fake server whose LookupEntitlement gives it back, then returns the tile with the fakes'
 * controllers so a test can change their Values and read their Calls. The favourite test expects
 * one toggle to set the entitlement's flag with a single IsFavorite notification, and a second
 * toggle under HideFavoriteInToolbar to leave it set. The multi-launch test expects no change and
 * no farm call under Disabled, and under DefaultOff expects the entitlement's flag plus one
 * SetMultiSessionEnabled call on the farm.
 */
using System.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Xunit;

namespace Horizon.Client.Tests;

public class EntitlementTileTests
{
    private static (EntitlementViewModel Tile, IHorizonEntitlement Entitlement, Fake<IServer> Server, Fake<IGroupPolicies> Policies) CreateTile()
    {
        var entitlement = Fake<IHorizonEntitlement>.Create(("Id", "desktop-1"), ("Name", "Desktop 1"));
        var server = Fake<IServer>.Create(("LookupEntitlement", entitlement));
        var policies = Fake<IGroupPolicies>.Create();
        var tile = new EntitlementViewModel(entitlement, server, Fake<IServerService>.Create(), new EventAggregator(), policies, NullLogger.Instance,
            Fake<IEntitlementItemService>.Create(), Fake<IServerSettingsService>.Create());
        // Of maps a created fake back to its controller; the entitlement itself is returned as it
        // is, so its properties can be read directly.
        return (tile, entitlement, Fake<IServer>.Of(server), Fake<IGroupPolicies>.Of(policies));
    }

    [Fact]
    public void FavouriteFlipsTheEntitlementsFlagUnlessPolicyHidesFavourites()
    {
        var (tile, entitlement, _, policies) = CreateTile();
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
        var (tile, entitlement, server, _) = CreateTile();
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
        // The saved arguments are the Id given in CreateTile and the value just chosen.
        Assert.Equal(["desktop-1", true], saved.Args);
    }
}
