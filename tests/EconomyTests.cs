/*
 * Drives Story and Survival runs through Game's typed commands to check the economy: room
 * production ticks and their popups, input costs, hub life support, crises with deadlines,
 * objectives, both endings, and the resource and room tooltips. Each test starts a fresh Game,
 * reads stock through MainBaseInventory and moves time forward with wait commands. Some tests set
 * DayManager.DayCount ahead so that one fast-forwarded wait rolls into a storm or the end of a
 * cycle. Assertions match displayed texts by object name, so they depend on the exact strings and
 * colour tags the UI writes.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    /// <summary>
    /// Returns the RoomBase component of the scene object with this name; the tests use Hub,
    /// Generator, Greenhouse and Mine.
    /// </summary>
    static RoomBase Room(Game game, string name) => game.Find<RoomBase>(name);

    [Fact]
    public void StaffedRoomsProduceEveryTickPayTheirInputAndStopForWantOrStorm()
    {
        var game = new Game("Story");
        // A popup showing -1 already exists before any time has passed, so a staffed room pays its
        // input when a tick starts.
        Assert.Contains(Object.FindObjectsByType<WorldResourcePopup>(FindObjectsSortMode.None), p => p.GetComponentInChildren<TMP_Text>().text == "-1");
        game.Do("wait 1");
        var generator = Room(game, "Generator");
        var greenhouse = Room(game, "Greenhouse");
        Assert.Equal(5f, generator.CurrentTickDuration, 3);   // an electrician counts 2
        Assert.Equal(12f, greenhouse.CurrentTickDuration, 3); // a miner in a greenhouse counts 1

        // Over the next 7.5 s, regolith rises by exactly one batch of 2.
        int regolith = game.Stock(ResourceType.Regolith);
        game.Do("wait 7.5");
        Assert.Equal(regolith + 2, game.Stock(ResourceType.Regolith));
        game.Do("wait 1.5");
        // Several +2 popups can be alive at once. Ordering them by alpha and taking Last picks the
        // most opaque one, which is the one still fading in the least.
        var popup = Object.FindObjectsByType<WorldResourcePopup>(FindObjectsSortMode.None)
            .Where(p => p.GetComponentInChildren<TMP_Text>().text == "+2").OrderBy(p => p.GetComponent<CanvasGroup>().alpha).Last();
        float y = popup.transform.position.y;
        // Within 0.6 s the popup has moved up and is part-way faded. After another 0.7 s it is
        // destroyed, and Unity's overloaded == then reports it as null.
        game.Do("wait 0.6");
        Assert.True(popup.transform.position.y > y);
        Assert.InRange(popup.GetComponent<CanvasGroup>().alpha, 0.05f, 0.9f);
        game.Do("wait 0.7");
        Assert.True(popup == null);

        // The generator is emptied and all electricity is spent, so the greenhouse cannot pay for
        // its next tick and the tooltip reports the shortage.
        generator.EvacuateAllPioneersTo(Room(game, "Hub"));
        MainBaseInventory.Instance.TrySpendResource(ResourceType.Electricity, game.Stock(ResourceType.Electricity));
        game.Do("wait 32.5", "enter Greenhouse");
        Assert.False(greenhouse.IsPowered);
        Assert.Contains("Нет ресурсов!", game.Text("TooltipText"));

        // 50 added minus the greenhouse's one unit of input leaves 49, not 50 minus one unit for
        // each missed tick.
        MainBaseInventory.Instance.AddResource(ResourceType.Electricity, 50);
        game.Do("wait 0.2");
        Assert.Equal(49, game.Stock(ResourceType.Electricity)); // a long shortage is paid for once
        // Jumping DayCount ahead lets one 41 s wait at triple speed roll into the storm. Speed1
        // then makes the next waits count in plain seconds.
        DayManager.Instance.DayCount = 13;
        game.Do("click Speed3", "wait 41", "click Speed1");
        Assert.True(DayManager.Instance.IsStormActive);
        regolith = game.Stock(ResourceType.Regolith);
        float progress = greenhouse.ProductionProgress;
        // Across 8 s of storm the greenhouse's progress does not move while regolith still rises.
        // Exiting and entering again redraws the tooltip with the storm status.
        game.Do("wait 8", "exit Greenhouse", "enter Greenhouse");
        Assert.Equal(progress, greenhouse.ProductionProgress);
        Assert.True(game.Stock(ResourceType.Regolith) > regolith); // the mine works in storms
        Assert.Contains("Не работает из-за бури", game.Text("TooltipText"));
    }

    [Fact]
    public void ARoomStaffedDuringAPausePaysOnlyWhenTimeRunsAgain()
    {
        // The greenhouse is emptied and the game paused before a pioneer is placed in it by code,
        // so any charge taken during the paused second would show in the stock.
        var game = new Game("Story").Do("wait 1");
        var greenhouse = Room(game, "Greenhouse");
        greenhouse.EvacuateAllPioneersTo(Room(game, "Hub"));
        game.Do("click Pause");
        int power = game.Stock(ResourceType.Electricity);
        var maria = Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None).Single(p => p.DisplayName == "Мария");
        // The pioneer leaves the hub before AssignPioneer puts it in the greenhouse.
        Room(game, "Hub").RemovePioneer(maria);
        greenhouse.AssignPioneer(maria);
        game.Do("wait 1");
        Assert.Equal(power, game.Stock(ResourceType.Electricity));
        game.Do("click Resume");
        // The one unit of electricity is charged at the moment of Resume, with no wait in between.
        Assert.Equal(power - 1, game.Stock(ResourceType.Electricity));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HubSpendsLifeSupportAndAShortageOpensACrisis(bool restored)
    {
        var game = new Game("Story");
        var changes = new List<(ResourceType type, int amount)>();
        // The event's second value is the new total, not the change: the checks below compare it
        // with food - 5 and ice - 2.
        MainBaseInventory.Instance.OnResourceChanged += (type, amount) => changes.Add((type, amount));
        int food = game.Stock(ResourceType.Food), ice = game.Stock(ResourceType.Ice);
        game.Do("wait 10");
        Assert.Contains((ResourceType.Food, food - 5), changes); // five pioneers, one food each
        // In the same 10 s, ice falls by 2.
        Assert.Contains((ResourceType.Ice, ice - 2), changes);

        // With food at zero, the next 10 s hub cycle opens a food crisis with a target of 180 and
        // a deadline of about two days.
        MainBaseInventory.Instance.TrySpendResource(ResourceType.Food, game.Stock(ResourceType.Food));
        game.Do("wait 10");
        Assert.Contains("КРИЗИС: Накопить Провиант (", game.Text("Objectives"));
        Assert.Contains("/180) Срок: 2.", game.Text("Objectives"));

        if (restored) MainBaseInventory.Instance.AddResource(ResourceType.Food, 500);
        // 120 s at triple speed reaches day 4, past the deadline. The crisis then either clears or
        // ends the game.
        game.Do("click Speed3", "wait 120");
        Assert.Equal(4, DayManager.Instance.DayCount);
        Assert.Equal(restored, !game.Text("Objectives").Contains("КРИЗИС"));
        // The game-over window is read from GameManager's private field by name through Get.
        var gameOver = GameManager.Instance.Get("gameOverWindowObject") as GameObject;
        Assert.Equal(!restored, gameOver.activeSelf);
        if (!restored) Assert.Contains("Провианта за отведенное время. (Требовалось: 180 ед.)", game.Text("GameOverText"));
    }

    [Fact]
    public void ObjectivesCountTargetsAndTheStoryEndsWithTheGoodOrBadEnding()
    {
        var game = new Game("Story");
        // The Story opening counts one mine of the two required.
        Assert.Contains("Построить Шахта: 1 / 2", game.Text("Objectives"));
        Assert.Contains("Подготовиться к буре (Осталось: <color=#FFD600FF>13 дн.", game.Text("Objectives"));
        var targets = (List<ConstructionObjective>)GameManager.Instance.Get("targetBuildings");
        // Spawning every target building's prefab at (40, 40), away from the base, meets each
        // construction objective. The 0.1 s wait lets the objectives text redraw in green.
        foreach (var target in targets) Object.Instantiate(target.buildingData.Prefab, new Vector3(40, 40, 0), Quaternion.identity);
        game.Do("wait 0.1");
        Assert.Contains("<color=#00FF00FF>- Построить Шахта: 2 / 2", game.Text("Objectives"));
        Assert.Contains("<color=#00FF00FF>- Построить Ретранслятор: 1 / 1", game.Text("Objectives"));

        // 1000 food keeps a food crisis away while day 15 and a 41 s wait at triple speed finish
        // the cycle. With every target built, the good ending opens and timeScale drops to 0.
        MainBaseInventory.Instance.AddResource(ResourceType.Food, 1000);
        DayManager.Instance.DayCount = 15;
        game.Do("click Speed3", "wait 41");
        Assert.True(game.Host.Find("VictoryWindow").activeSelf);
        Assert.StartsWith("Вы успешно подготовили базу", game.Text("VictoryText"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void UnmetTargetsGiveTheBadEndingAndSurvivalGoesOnClearingCrises()
    {
        // With no targets built, finishing the Story cycle opens the other ending text.
        var game = new Game("Story");
        DayManager.Instance.DayCount = 15;
        game.Do("click Speed3", "wait 41");
        Assert.StartsWith("Вы дожили до конца цикла", game.Text("VictoryText"));

        game = new Game("Survival");
        // NotifyIceDepleted opens the ice crisis directly, with no stock change needed.
        GameManager.Instance.NotifyIceDepleted();
        Assert.Contains("КРИЗИС: Накопить Лед", game.Text("Objectives"));
        // In Survival, going from day 25 into 26 opens no victory window, clears the open crisis
        // and keeps the 3x time scale.
        DayManager.Instance.DayCount = 25;
        game.Do("click Speed3", "wait 41");
        Assert.Equal(26, DayManager.Instance.DayCount);
        Assert.False(((GameObject)GameManager.Instance.Get("victoryWindowObject")).activeSelf);
        Assert.DoesNotContain("КРИЗИС", game.Text("Objectives"));
        Assert.Equal(3f, Time.timeScale);
        GameManager.Instance.NotifyFoodDepleted(); // the deadline counts from the day number, not the day in the cycle
        // Either 2.9 or 3.0 is accepted, since the moments already spent in day 26 can round the
        // remaining time either way.
        Assert.Matches(@"Накопить Провиант \(\d+/\d+\) Срок: (2\.9|3\.0) дн", game.Text("Objectives"));
    }

    [Fact]
    public void ResourcePanelFollowsChangesAndShowsTheDailyBalance()
    {
        var game = new Game("Story");
        // The count text follows AddResource at once: 5 plus 7 shows 12 with no wait.
        Assert.Equal("5", game.Text("Res_Titanium/Count"));
        MainBaseInventory.Instance.AddResource(ResourceType.Titanium, 7);
        Assert.Equal("12", game.Text("Res_Titanium/Count"));

        game.Do("enter Res_Food");
        string food = game.Text("TooltipText");
        Assert.Contains("На складе: <b>" + game.Stock(ResourceType.Food) + "</b>", food);
        Assert.Contains("Производство: <color=#6BCB77>+30</color>", food); // 3 every 12 s
        Assert.Contains("Потребление:  <color=#FF6B6B>-60</color>", food);  // 5 pioneers every 10 s
        // The balance -30 is +30 minus 60, marked as a deficit.
        Assert.Contains("<b>-30</b></color> (дефицит!)", food);

        game.Do("exit Res_Food", "enter Res_Electricity");
        string power = game.Text("TooltipText");
        // Electricity's +48 minus 10 gives +38, marked as growth.
        Assert.Contains("+48", power);
        Assert.Contains("-10", power);
        Assert.Contains("<b>+38</b></color> (рост)", power);
    }

    [Fact]
    public void RoomTooltipFollowsThePointerAndTheBarShowsProgressWhileWorking()
    {
        var game = new Game("Story").Do("wait 1", "mouse 1500 675", "enter Generator");
        var tooltip = game.Host.Find("Tooltip");
        string text = game.Text("TooltipText");
        Assert.Contains("Генератор</b> <color=#FFD700>(Ур. 1)", text);
        Assert.Contains("Пионеры: <b>1 / 2</b>", text);
        Assert.Contains("Статус: <color=#6BCB77>Работает", text);
        Assert.Contains("+2 ед. <b>электричества</b>", text);
        Assert.Contains("Каждые: <b>5.0 сек.</b>", text);
        // The tooltip sits 15 px right of and 15 px below the pointer: (1500, 675) gives (1515,
        // 660) and (1400, 600) gives (1415, 585).
        Assert.Equal(new Vector3(1515, 660, 0), tooltip.transform.position);
        game.Do("mouse 1400 600");
        Assert.Equal(new Vector3(1415, 585, 0), tooltip.transform.position);

        game.Do("exit Generator");
        Assert.False(tooltip.activeSelf);
        game.Do("enter Hub");
        // The hub tooltip lists the same life-support costs the inventory sees: 5 food and 2 ice.
        Assert.Contains("-5</color> ед. <b>Провиант</b>", game.Text("TooltipText"));
        Assert.Contains("-2</color> ед. <b>Лед</b>", game.Text("TooltipText"));

        // While the generator works, its bar's Fill child is shown and the value grows over one
        // second.
        var bar = game.Find<Slider>("Generator/ProgressBar");
        float value = bar.value;
        game.Do("wait 1");
        Assert.True(game.Host.Find("Generator/ProgressBar/Fill").activeSelf);
        Assert.True(bar.value > value);
        // Once the mine has nobody in it, the first child of its bar is hidden.
        Room(game, "Mine").EvacuateAllPioneersTo(Room(game, "Hub"));
        game.Do("wait 0.1");
        Assert.False(game.Host.Find("Mine/ProgressBar").transform.GetChild(0).gameObject.activeSelf);
    }
}
