/*
 * Drives a scripted game session through its UI and checks the base-building rules: placing rooms
 * from shop cards, refusing placements, cost colours, demolition and room upgrades. Each test
 * creates a fresh Game("Story") and sends it input commands through Do, such as "click", "enter",
 * "exit", "drag", "release left" and "wait", with MouseOnCell putting the pointer over a grid cell
 * first. Results are read back from the scene by object path (Find, Text), from the resource stock
 * (Stock) and from room components. Tests change the stock directly through MainBaseInventory to
 * make a cost affordable or not before clicking.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests
{
    /// <summary>
    /// The exact colours a cost count is expected to show: Green when the stock covers the cost,
    /// Red after the stock is cut to 5 regolith against a cost of 10.
    /// </summary>
    static readonly Color Green = new Color(0.42f, 0.80f, 0.47f), Red = new Color(1.00f, 0.42f, 0.42f);

    /// <summary>
    /// Counts the rooms of type T in the scene, used to compare the room total before and after a
    /// drag or release.
    /// </summary>
    static int Count<T>() where T : RoomBase => Object.FindObjectsByType<T>(FindObjectsSortMode.None).Length;

    [Fact]
    public void ShopCardsPlaceARoomOnAFreeCellBesideTheBase()
    {
        var game = new Game("Story").Do("click OpenShop", "click BuildingsTab");
        Assert.Equal(1f, game.Find<CanvasGroup>("Shop").alpha);
        Assert.True(game.Host.Find("GridLinesContainer").activeSelf);
        Assert.Contains(EngineHost.SceneObjects, o => o.name == "ZoneMarker(Clone)" && o.activeInHierarchy);
        Assert.True(game.Host.Find("Generator/DemolishButton").activeSelf);
        Assert.Equal("Генератор", game.Text("BuildingCard#1/Name"));
        Assert.Equal("10", game.Text("BuildingCard#1/Costs/Cost/Count"));
        Assert.Equal(Green, game.Find<TMPro.TMP_Text>("BuildingCard#1/Costs/Cost/Count").color);

        game.Do("enter BuildingCard#2");
        Assert.Contains("Размер: 2x1 кл.", game.Text("TooltipText"));
        Assert.Contains("Размещение: Только на поверхности", game.Text("TooltipText"));
        Assert.Contains("Выращивает провиант", game.Text("TooltipText"));
        game.Do("exit BuildingCard#2");

        int regolith = game.Stock(ResourceType.Regolith);
        // While the card is dragged over cell (0, 1), a preview Room_Generator already exists; the
        // test takes the last one found as that preview.
        game.Do(game.MouseOnCell(0, 1), "drag BuildingCard#1");
        var preview = Object.FindObjectsByType<Room_Generator>(FindObjectsSortMode.None).Last();
        Assert.Equal(new Vector3(0, 4, 0), preview.transform.position);
        game.Do("release left");
        // Once the button is released, the preview is expected to be gone and a separate room is
        // expected to stand at the grid origin (0, 1).
        Assert.True(preview == null);
        var built = Object.FindObjectsByType<Room_Generator>(FindObjectsSortMode.None).Last();
        Assert.Equal(new Vector2Int(0, 1), built.GridOrigin);
        // The build takes the card's listed cost of 10 regolith from the stock.
        Assert.Equal(regolith - 10, game.Stock(ResourceType.Regolith));
        // Two generators: the one the scene starts with, named Generator, plus the one just built.
        Assert.Equal(2, Count<Room_Generator>());

        // Card 4 placed at (-2, -1) raises the mines to 2, and the objective text then reads 2 /
        // 2.
        game.Do(game.MouseOnCell(-2, -1), "drag BuildingCard#4", "release left");
        Assert.Equal(2, Count<Room_Mine>());
        Assert.Contains("Построить Шахта: 2 / 2", game.Text("Objectives"));
    }

    [Theory]
    [InlineData(0, 1, 1)]   // the cell the first build took
    [InlineData(-2, -2, 4)] // a cell touching no room
    [InlineData(-2, -1, 1)] // a surface room underground
    public void ReleasingWherePlacementIsNotAllowedPlacesAndSpendsNothing(int x, int y, int card)
    {
        var game = new Game("Story").Do("click OpenShop", "click BuildingsTab");
        // Only the (0, 1) case builds there first, so that the cell is already taken when the
        // refused drag is tried.
        if (x == 0) game.Do(game.MouseOnCell(0, 1), "drag BuildingCard#1", "release left");
        int rooms = Count<RoomBase>(), regolith = game.Stock(ResourceType.Regolith), power = game.Stock(ResourceType.Electricity);
        game.Do(game.MouseOnCell(x, y), "drag BuildingCard#" + card, "release left", "wait 0.1");
        Assert.Equal(rooms, Count<RoomBase>());
        Assert.Equal(regolith, game.Stock(ResourceType.Regolith));
        // Electricity is only required not to drop, because it may grow during the 0.1 s wait.
        Assert.True(game.Stock(ResourceType.Electricity) >= power);
    }

    [Fact]
    public void ACardThatCannotBePaidTurnsRedAndStartsNoPlacement()
    {
        var game = new Game("Story").Do("click OpenShop", "click BuildingsTab");
        // Leaves exactly 5 regolith, below the card's cost of 10.
        MainBaseInventory.Instance.TrySpendResource(ResourceType.Regolith, game.Stock(ResourceType.Regolith) - 5);
        Assert.Equal(Red, game.Find<TMPro.TMP_Text>("BuildingCard#1/Costs/Cost/Count").color);
        int rooms = Count<RoomBase>();
        game.Do(game.MouseOnCell(0, 1), "drag BuildingCard#1");
        // The count is unchanged while the drag is still held, so no preview room was spawned (a
        // paid drag adds a preview, as the first test shows).
        Assert.Equal(rooms, Count<RoomBase>());
        game.Do("release left");
        Assert.Equal(rooms, Count<RoomBase>());
    }

    [Fact]
    public void DemolishingMovesThePioneersToTheHubRefundsAndFreesTheCells()
    {
        var game = new Game("Story").Do("click OpenShop", "click BuildingsTab");
        var hub = game.Find<RoomBase>("Hub");
        int regolith = game.Stock(ResourceType.Regolith);
        game.Do("click Generator/DemolishButton");
        Assert.Equal(0, Count<Room_Generator>());
        // The demolished generator's pioneers are moved to the hub, which then holds 3, including
        // the pioneer named Иван.
        Assert.Equal(3, hub.CurrentOccupants);
        Assert.Equal(hub, Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None).First(p => p.DisplayName == "Иван").CurrentRoom);
        // Demolishing refunds the full 10 regolith that the generator cost.
        Assert.Equal(regolith + 10, game.Stock(ResourceType.Regolith));

        // A generator can be built at (2, 0) after the demolition, taking the count from 0 to 1.
        game.Do(game.MouseOnCell(2, 0), "drag BuildingCard#1", "release left");
        Assert.Equal(1, Count<Room_Generator>());

        // Demolishing the hub directly through the manager is expected to leave it standing, and
        // the hub carries no demolish button at all.
        GridPlacementManager.Instance.DemolishRoom(hub);
        game.Do("wait 0.1");
        Assert.Equal(1, Count<Room_Hub>());
        Assert.Empty(hub.GetComponentsInChildren<RoomDemolishButton>(true));

        game.Do("click CloseShop");
        // Closing the shop hides the demolish buttons; passing true to GetComponentInChildren lets
        // it find the inactive button.
        Assert.False(game.Find<RoomBase>("Mine").GetComponentInChildren<RoomDemolishButton>(true).gameObject.activeSelf);
    }

    [Fact]
    public void UpgradeWindowShowsTheNextLevelAndBuysItWhenAffordable()
    {
        var game = new Game("Story");
        var greenhouse = game.Find<RoomBase>("Greenhouse");
        // 5 regolith is below the upgrade cost of 10, so Buy is disabled and clicking it leaves
        // the level at 1.
        MainBaseInventory.Instance.TrySpendResource(ResourceType.Regolith, game.Stock(ResourceType.Regolith) - 5);
        game.Do("click Greenhouse/UpgradeButton");
        Assert.Equal(1f, game.Find<CanvasGroup>("UpgradeWindow").alpha);
        Assert.Equal("Теплица", game.Text("UpgradeWindow/RoomName"));
        Assert.Contains("Текущий Ур. 1 ->", game.Text("UpgradeWindow/Level"));
        // The tick duration is shown going from 12.0 to 9.6, a 20 % cut, with the new value in
        // green.
        Assert.Contains("<b>12.0</b>  ->  <color=#6BCB77><b>9.6</b>", game.Text("UpgradeWindow/Stats"));
        Assert.Equal("10", game.Text("UpgradeWindow/Costs/Cost/Count"));
        Assert.False(game.Find<UnityEngine.UI.Button>("UpgradeWindow/Buy").interactable);
        game.Do("click UpgradeWindow/Buy");
        Assert.Equal(1, greenhouse.CurrentLevel);

        MainBaseInventory.Instance.AddResource(ResourceType.Regolith, 100);
        game.Do("click UpgradeWindow/Close", "click Greenhouse/UpgradeButton", "click UpgradeWindow/Buy");
        Assert.Equal(2, greenhouse.CurrentLevel);
        Assert.Equal(3, greenhouse.MaxCapacity);
        Assert.Equal(4, greenhouse.CurrentAmountPerTick);
        Assert.Equal(9.6f, greenhouse.RuntimeBaseTickDuration, 3);
        // 5 left earlier, plus 100 added, minus the 10 paid, gives 95.
        Assert.Equal(95, game.Stock(ResourceType.Regolith));

        // The purchase of level 3 is expected to leave 3 titanium, close the window and hide the
        // room's upgrade button.
        game.Do("click UpgradeWindow/Buy");
        Assert.Equal(3, greenhouse.CurrentLevel);
        Assert.Equal(3, game.Stock(ResourceType.Titanium));
        Assert.Equal(0f, game.Find<CanvasGroup>("UpgradeWindow").alpha);
        Assert.False(greenhouse.GetComponentInChildren<RoomUpgradeButton>(true).gameObject.activeSelf);

        var hub = game.Find<RoomBase>("Hub"); // makes nothing: its levels raise its capacity only
        // One upgrade of the hub is expected to give capacity 7, with output still 0 and duration
        // still 10.
        game.Do("click Hub/UpgradeButton", "click UpgradeWindow/Buy");
        Assert.Equal((7, 0, 10f), (hub.MaxCapacity, hub.CurrentAmountPerTick, hub.RuntimeBaseTickDuration));
    }
}
