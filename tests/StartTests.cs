using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData("Story", GameMode.Story, 15, "13 дн.")]
    [InlineData("Survival", GameMode.Survival, 25, "21 дн.")]
    public void MenuButtonsStartTheChosenMode(string button, GameMode mode, int days, string untilStorm)
    {
        // Each row pairs a menu button with the mode, cycle length in days and Objectives
        // countdown text that the gameplay scene must show after that button starts the game.
        var game = new Game(button);

        Assert.Equal("GameplayScene", EngineHost.ActiveScene);
        Assert.Equal(mode, GameManager.Instance.currentButtonMode);
        Assert.Equal(days, DayManager.Instance.DaysInCycle);
        Assert.Contains(untilStorm, game.Text("Objectives"));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        var game = new Game();
        // Clicking Exit must make Execute return false and set the host's Quit flag.
        Assert.False(game.Host.Execute("click Exit"));
        Assert.True(game.Host.Quit);
    }

    [Fact]
    public void PauseStopsTimeAndResumeBringsBackTheChosenSpeed()
    {
        var game = new Game("Story").Do("click Speed2", "click Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.IsType<PauseState>(GameStateManager.Instance.CurrentState);
        // Pausing must also drop the SFXVolume mixer parameter to -80 or below, besides setting
        // timeScale to 0.
        Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float muted) && muted <= -80f);

        game.Do("click Resume");
        // Resume must restore the speed chosen before the pause (2 here, from Speed2), not a
        // default of 1.
        Assert.Equal(2f, Time.timeScale);
        Assert.IsType<GameplayState>(GameStateManager.Instance.CurrentState);

        game.Do("click MenuButton");
        Assert.Equal("Menu", EngineHost.ActiveScene);
    }

    [Fact]
    public void DaysPassAndTheLastDaysOfTheCycleAreAStorm()
    {
        var game = new Game("Story").Do("click Speed3", "wait 40");
        Assert.Equal(2, DayManager.Instance.DayCount);
        Assert.Equal("2", game.Text("DayText"));

        // Setting DayCount to 13 skips the early days so the short waits below reach the storm at
        // the end of the 15-day Story cycle.
        DayManager.Instance.DayCount = 13;
        game.Do("wait 42");
        Assert.True(DayManager.Instance.IsStormActive);
        Assert.Contains("Пережить бурю", game.Text("Objectives"));
        Assert.Equal(new Color(1.0f, 0.4f, 0.4f, 1f), game.Find<Image>("MapBackground").color);
        var light = Object.FindFirstObjectByType<Light2D>();
        // The third argument compares the float intensity to 3 decimal places.
        Assert.Equal(1.8f, light.intensity, 3);
        Assert.Equal(new Color(1.0f, 0.55f, 0.2f, 1f), light.color);

        game.Do("wait 80");
        // By day 16 the 15-day cycle is over, so the storm must be off and the map colour back to
        // white.
        Assert.Equal(16, DayManager.Instance.DayCount);
        Assert.False(DayManager.Instance.IsStormActive);
        Assert.Equal(Color.white, game.Find<Image>("MapBackground").color);
    }

    [Fact]
    public void ClockFollowsTheDayAndTogglesSetTheSpeed()
    {
        var game = new Game("Story").Do("wait 59.9");
        Assert.Equal("12:00", game.Text("ClockText"));
        // The hour hand's z angle must be within one degree of 180.
        Assert.InRange(game.Host.Find("HourHand").transform.localEulerAngles.z, 179f, 181f);

        foreach (var speed in new[] { 3, 2, 0, 1 })
        {
            game.Do("click Speed" + speed);
            // Each toggle must set timeScale to the number in its name, 0 included.
            Assert.Equal(speed, Time.timeScale);
        }
    }
}
