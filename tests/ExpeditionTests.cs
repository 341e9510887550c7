/*
 * Checks the expedition loop the way a player drives it: building an intelligence headquarters
 * from the shop, moving a scout in so a squad forms, sending the squad across the map, exploring a
 * location, bringing cargo home, and losing the squad in a storm. The helpers find pioneers by
 * display name and move them with a press on a point just above the pioneer and a release over a
 * point inside the target room. Squad takes the single active squad, so each check that uses it
 * expects exactly one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ExpeditionTests
{
    /// <summary>
    /// Single throws unless exactly one pioneer has this display name.
    /// </summary>
    static PioneerBase Pioneer(string name) => Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None).Single(p => p.DisplayName == name);
    static ExpeditionSquad Squad => ExpeditionManager.Instance.activeSquads.Single();

    /// <summary>A headquarters built from the shop above the hub, with the scout Алексей moved into it.</summary>
    static (Game game, Room_IntelligenceHeadquarters hq) WithHeadquarters(string mode = "Story")
    {
        var game = new Game(mode);
        // Points at cell (0, 1) above the hub, drags building card 6 there, closes the shop and
        // waits 0.1 s for the building to appear.
        game.Do("click OpenShop", "click BuildingsTab", game.MouseOnCell(0, 1), "drag BuildingCard#6", "release left", "click CloseShop", "wait 0.1");
        var hq = Object.FindFirstObjectByType<Room_IntelligenceHeadquarters>();
        Move(game, "Алексей", hq);
        return (game, hq);
    }

    /// <summary>
    /// The release point is one cell right and half a cell up from the room's position, so it falls
    /// inside the room.
    /// </summary>
    static void Move(Game game, string pioneer, RoomBase room) => game.Do(
        "mouse " + game.At(Pioneer(pioneer).transform.position + Vector3.up), "press left",
        "mouse " + game.At(room.transform.position + new Vector3(GameplayScene.Cell, GameplayScene.Cell / 2, 0)), "release left");

    [Fact]
    public void ASquadExploresALocationComesHomeWithItsCargoAndGoesOutAgain()
    {
        var (game, hq) = WithHeadquarters();
        Assert.Matches("^Отряд «.+»$", Squad.squadName);
        // Moving the scout in created a squad that is bound to this headquarters.
        Assert.Same(hq, Squad.HomeHeadquarters);

        game.Do("click MapButton");
        Assert.True(ExpeditionMapUI.Instance.IsMapOpen);
        ((GameObject)Squad.Get("uiLinePrefab")).GetComponent<UnityEngine.UI.Image>().sprite = null; // a route line with no sprite
        Assert.Equal("Кратер (0.2 дн.)", game.Text("Crater/Label")); // 60 s, twice as fast with a scout
        Assert.Equal(0f, game.Find<CanvasGroup>("Ridge").alpha);     // found on day 3

        game.Do("click Crater");
        Assert.Equal(SquadState.Traveling, Squad.CurrentState);
        Assert.True(hq.IsPioneerLockedInExpedition(Pioneer("Алексей")));
        Assert.All(Pioneer("Алексей").GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(new Color(0.3f, 0.3f, 0.3f), r.color));
        // The scout who is out with the squad still counts among the base's five pioneers.
        Assert.Equal(5, GameManager.Instance.GetTotalBasePioneersCount());
        Move(game, "Алексей", game.Find<RoomBase>("Hub")); // refused while the squad is away
        Assert.Same(hq, Pioneer("Алексей").CurrentRoom);

        // 30 s is the halved 60 s trip, so the squad arrives just now.
        game.Do("wait 30");
        Assert.Equal(SquadState.Exploring, Squad.CurrentState);
        Assert.Equal("Отряд [" + Squad.squadName + "] прибыл в Кратер!", game.Text("NotificationText"));
        var crater = game.Find<ExpeditionLocation>("Crater");
        game.Do("wait 0.2");
        Assert.NotEqual(Vector3.one, crater.transform.localScale); // pulsing

        game.Do("click Crater");
        Assert.Equal("Собрать реголит", game.Text("ChoiceA/Label"));
        // ChoiceA loads 20 regolith into the squad's own inventory, not the base's.
        game.Do("click ChoiceA");
        Assert.Equal(20, Squad.Inventory.GetResourceCount(ResourceType.Regolith));
        Assert.Equal("Отряд набрал реголита.", game.Text("LocationWindow/Description"));

        // Emptying the mine keeps the base stock still, so the 20 regolith from the cargo is the
        // only change to check.
        game.Find<RoomBase>("Mine").EvacuateAllPioneersTo(game.Find<RoomBase>("Hub"));
        int regolith = game.Stock(ResourceType.Regolith);
        game.Do("click SendHome");
        Assert.Equal(SquadState.Returning, Squad.CurrentState);
        Assert.Null(crater.PresentSquad);
        // Another 30 s brings the squad home. The cargo moves to the base, and the scout is
        // unlocked and drawn white again.
        game.Do("wait 30");
        Assert.Equal(SquadState.IdleAtBase, Squad.CurrentState);
        Assert.Equal(regolith + 20, game.Stock(ResourceType.Regolith));
        Assert.False(hq.IsPioneerLockedInExpedition(Pioneer("Алексей")));
        Assert.All(Pioneer("Алексей").GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.white, r.color));
        Assert.Equal(Squad.squadName + " вернулся домой с добычей!", game.Text("NotificationText"));
        // Back home the scout can move freely, and it is put back in the headquarters so the next
        // trip has a member.
        Move(game, "Алексей", game.Find<RoomBase>("Hub"));
        Assert.Same(game.Find<RoomBase>("Hub"), Pioneer("Алексей").CurrentRoom);
        Move(game, "Алексей", hq);

        // Picking another location sends the same squad out again with the scout still in it.
        game.Do("click Camp");
        Assert.Equal(SquadState.Traveling, Squad.CurrentState);
        Assert.Same(game.Find<ExpeditionLocation>("Camp"), Squad.TargetLocation);
        Assert.Contains(Pioneer("Алексей"), Squad.pioneersInSquad);
    }

    [Fact]
    public void EmptyingTheHeadquartersRemovesItsSquad()
    {
        var (game, _) = WithHeadquarters();
        // Taking the only member out empties the headquarters, and within 0.1 s the squad is
        // removed.
        Move(game, "Алексей", game.Find<RoomBase>("Hub"));
        game.Do("wait 0.1");
        Assert.Empty(ExpeditionManager.Instance.activeSquads);
    }

    [Fact]
    public void AStormDestroysASquadAwayFromBaseAndShowsTheLoss()
    {
        var (game, hq) = WithHeadquarters();
        // A second member joins, so the storm takes two pioneers.
        Move(game, "Мария", hq);
        game.Do("click MapButton", "click Camp");
        // Day 13 plus a 41 s wait at triple speed brings on the storm while the squad is out at
        // the camp.
        DayManager.Instance.DayCount = 13;
        game.Do("click Speed3", "wait 41");
        Assert.True(DayManager.Instance.IsStormActive);
        Assert.Empty(ExpeditionManager.Instance.activeSquads);
        // The scout's object is gone and the base count falls from 5 to 3, so both members are
        // lost and the headquarters is left empty.
        Assert.DoesNotContain(Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None), p => p.DisplayName == "Алексей");
        Assert.Equal(0, hq.CurrentOccupants);
        Assert.Equal(3, GameManager.Instance.GetTotalBasePioneersCount());
        Assert.True(game.Host.Find("ExpeditionLossWindow").activeSelf);
        Assert.Contains("СВЯЗЬ ПОТЕРЯНА", game.Text("LossText"));
        var ridge = game.Find<CanvasGroup>("Ridge"); // found from day 3, drawn but closed in a storm
        Assert.Equal(1f, ridge.alpha);
        Assert.False(ridge.blocksRaycasts);

        // After the loss window closes, moving a new pioneer in forms a fresh squad with that
        // pioneer as its only member.
        game.Do("click LossClose");
        Move(game, "Иван", hq);
        Assert.Same(hq, Pioneer("Иван").CurrentRoom);
        Assert.Equal(new[] { Pioneer("Иван") }, Squad.pioneersInSquad);
    }

    [Fact]
    public void ANewSurvivalCycleResetsExploredLocations()
    {
        var (game, _) = WithHeadquarters("Survival");
        // The crater is explored, ChoiceB taken and the squad brought home. The crater is then
        // cleared and its button can no longer be clicked.
        game.Do("click MapButton", "click Crater", "wait 30", "click Crater", "click ChoiceB", "click SendHome", "wait 30");
        var crater = game.Find<ExpeditionLocation>("Crater");
        Assert.True(crater.IsCleared);
        Assert.False(game.Find<UnityEngine.UI.Button>("Crater").interactable);

        // Rolling from day 25 into 26 starts a new Survival cycle, which resets IsCleared so the
        // crater can be targeted again.
        DayManager.Instance.DayCount = 25;
        game.Do("click Speed3", "wait 41", "click Speed1");
        Assert.Equal(26, DayManager.Instance.DayCount);
        Assert.False(crater.IsCleared);
        game.Do("click Crater");
        Assert.Equal(SquadState.Traveling, Squad.CurrentState);
        Assert.Same(crater, Squad.TargetLocation);
    }
}
