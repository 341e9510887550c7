/*
 * Checks hiring pioneers from the shop's pioneer cards, moving them between rooms by mouse, and
 * their tooltip and working animation. A hire is a drag from a card released over a room, and its
 * cost is paid only when that room takes the pioneer. OnRoom aims a point inside a room and
 * OnPioneer a point just above a pioneer. A move is press, point, release.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PioneerTests
{
    static PioneerBase Pioneer(string name) => Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None).Single(p => p.DisplayName == name);
    static int Pioneers() => Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None).Length;
    /// <summary>
    /// One cell right and half a cell up from the room's position falls inside the room.
    /// </summary>
    static string OnRoom(Game game, string room) => "mouse " + game.At(game.Find<RoomBase>(room).transform.position + new Vector3(GameplayScene.Cell, GameplayScene.Cell / 2, 0));
    static string OnPioneer(Game game, string name) => "mouse " + game.At(Pioneer(name).transform.position + Vector3.up);

    [Fact]
    public void HiringPaysOnceAndSeatsOneNamedPioneer()
    {
        var game = new Game("Story").Do("click OpenShop");
        // Card 1 shows a default name, the scout role and a cost of 5 food.
        Assert.Equal("Новый Пионер", game.Text("PioneerCard#1/NameInput/Text"));
        Assert.Equal("Разведчик", game.Text("PioneerCard#1/Roles"));
        Assert.Equal("5", game.Text("PioneerCard#1/Costs/Cost/Count"));
        var hub = game.Find<RoomBase>("Hub");
        int food = game.Stock(ResourceType.Food);

        // The type command writes a name into the card's input before the drag, and the hire
        // carries that name.
        game.Do("type PioneerCard#1/NameInput Вася", OnRoom(game, "Hub"), "drag PioneerCard#1", "release left", "wait 0.1");
        Assert.Equal(food - 5, game.Stock(ResourceType.Food));
        Assert.Equal(3, hub.CurrentOccupants);
        var hired = Pioneer("Вася");
        Assert.Same(hub, hired.CurrentRoom);
        Assert.Equal(new[] { PioneerRole.Scout }, hired.Roles);
        Assert.Equal(new Vector3(2.5f, 0.5f, 0), hired.transform.position); // the third of its 8 seats
        // Five pioneers at the start plus this hire gives six.
        Assert.Equal(6, Pioneers());

        // A type command with no text leaves the default name, and card 2 hires a miner into the
        // mine.
        game.Do("type PioneerCard#2/NameInput", OnRoom(game, "Mine"), "drag PioneerCard#2", "release left", "wait 0.1");
        Assert.Equal(2, game.Find<RoomBase>("Mine").CurrentOccupants);
        Assert.Equal(new[] { PioneerRole.Miner }, Pioneer("Новый Пионер").Roles);
    }

    [Theory]
    [InlineData(null)]        // released over no room
    [InlineData("Generator")] // released over a room that is full
    public void AHireDroppedWhereNoRoomTakesItPaysNothing(string room)
    {
        var game = new Game("Story").Do("click OpenShop");
        // Forcing an extra pioneer into the generator, whose tooltip shows 1 of 2 seats, fills it.
        if (room != null) game.Find<RoomBase>(room).ForceAssignPioneer(Pioneer("Алексей"));
        int food = game.Stock(ResourceType.Food), pioneers = Pioneers();
        // The point (960, 1000) falls over no room.
        game.Do(room == null ? "mouse 960 1000" : OnRoom(game, room), "drag PioneerCard#1", "release left", "wait 0.1");
        Assert.Equal(food, game.Stock(ResourceType.Food));
        Assert.Equal(pioneers, Pioneers());
    }

    [Fact]
    public void ACardThatCannotBePaidStartsNoDrag()
    {
        var game = new Game("Story").Do("click OpenShop");
        MainBaseInventory.Instance.TrySpendResource(ResourceType.Food, game.Stock(ResourceType.Food));
        int pioneers = Pioneers();
        // With food at zero the drag never starts, so no pioneer is spawned either while dragging
        // or on release.
        game.Do(OnRoom(game, "Hub"), "drag PioneerCard#1");
        Assert.Equal(pioneers, Pioneers());
        game.Do("release left", "wait 0.1");
        Assert.Equal(pioneers, Pioneers());
    }

    [Fact]
    public void EachPioneerInAFullHubIsPickedUpAlone()
    {
        var game = new Game("Story").Do("click OpenShop");
        // Four hires take the hub from 2 to 6 occupants.
        for (int i = 0; i < 4; i++) game.Do(OnRoom(game, "Hub"), "drag PioneerCard#1", "release left", "wait 0.1");
        var hub = game.Find<RoomBase>("Hub");
        Assert.Equal(6, hub.CurrentOccupants);
        game.Do("click CloseShop", OnPioneer(game, "Алексей"), "press left");
        // A press takes out only the pioneer under the pointer: 6 becomes 5.
        Assert.Equal(5, hub.CurrentOccupants);

        game.Do("release left", "wait 0.1");
        // Even with two pioneers stacked on one spot, a press lifts just one.
        Pioneer("Мария").transform.position = Pioneer("Алексей").transform.position; // two pioneers on one spot
        game.Do(OnPioneer(game, "Алексей"), "press left");
        Assert.Single(Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None), p => p.IsDragging);
        Assert.Equal(5, hub.CurrentOccupants);
    }

    [Fact]
    public void APickedUpPioneerIsSeatedWhereItIsDroppedOrGoesBack()
    {
        var game = new Game("Story").Do("wait 0.1");
        var generator = game.Find<RoomBase>("Generator");
        var hub = game.Find<RoomBase>("Hub");
        var greenhouse = game.Find<RoomBase>("Greenhouse");

        // Hovering for 0.1 s shows the tooltip with the name, room and role.
        game.Do(OnPioneer(game, "Иван"), "wait 0.1");
        string tooltip = game.Text("TooltipText");
        Assert.StartsWith("Иван", tooltip);
        Assert.Contains("Место: Генератор", tooltip);
        Assert.Contains("Электрик", tooltip);

        // A press takes the pioneer out of its room at once, before any release.
        game.Do("press left");
        Assert.Null(Pioneer("Иван").CurrentRoom);
        Assert.Equal(0, generator.CurrentOccupants);
        game.Do(OnRoom(game, "Hub"), "release left");
        Assert.Same(hub, Pioneer("Иван").CurrentRoom);
        Assert.Equal(3, hub.CurrentOccupants);

        // Released over no room, the pioneer goes back to the room it came from.
        game.Do(OnPioneer(game, "Иван"), "press left", "mouse 960 1000", "release left");
        Assert.Same(hub, Pioneer("Иван").CurrentRoom);

        // The greenhouse takes a second pioneer and refuses a third. The refused one goes back,
        // leaving the hub at 2: it had 3, and one left for the greenhouse.
        game.Do(OnPioneer(game, "Мария"), "press left", OnRoom(game, "Greenhouse"), "release left");
        Assert.Equal(2, greenhouse.CurrentOccupants);
        game.Do(OnPioneer(game, "Алексей"), "press left", OnRoom(game, "Greenhouse"), "release left");
        Assert.Same(hub, Pioneer("Алексей").CurrentRoom);
        Assert.Equal(2, greenhouse.CurrentOccupants);
        Assert.Equal(2, hub.CurrentOccupants);
    }

    [Fact]
    public void SeatedPioneersMoveInThePoseTheirRoomRequiresAndStopWhileDragged()
    {
        var game = new Game("Story").Do("wait 0.2");
        // localEulerAngles lie in 0..360, so subtracting 360 turns the arm's angle into the
        // negative values the ranges use.
        float Arm(string pioneer) => Pioneer(pioneer).GetComponentsInChildren<Transform>().First(t => t.name == "right_upperarm").localEulerAngles.z - 360f;
        float Leg(string pioneer) => Pioneer(pioneer).GetComponentsInChildren<Transform>().First(t => t.name == "left_thigh").localEulerAngles.z;

        Assert.InRange(Arm("Иван"), -82.1f, -77.9f);   // electrician at the generator
        Assert.InRange(Arm("Ольга"), -95.1f, -74.9f);  // miner in the mine
        Assert.InRange(Arm("Пётр"), -93.1f, -82.9f);   // the greenhouse wants an agronomist
        Assert.InRange(Arm("Алексей"), -76.6f, -73.4f); // the hub wants a scout
        // Over 0.3 s both the arm and the leg of a seated worker change.
        float arm = Arm("Ольга"), leg = Leg("Ольга");
        game.Do("wait 0.3");
        Assert.NotEqual(arm, Arm("Ольга"));
        Assert.NotEqual(leg, Leg("Ольга"));

        // While the pioneer is held, its arm stays where it was.
        game.Do(OnPioneer(game, "Ольга"), "press left", "wait 0.1");
        arm = Arm("Ольга");
        game.Do("wait 0.3");
        Assert.Equal(arm, Arm("Ольга"));
    }
}
