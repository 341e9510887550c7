/*
 * Checks camera control, the parallax background, music and sound effects, muting during a pause,
 * and saved settings, all through mouse, scroll, click and set commands. The helpers scan every
 * AudioSource in the scene to see which clips are playing. NextDayAtTripleSpeed turns DayManager's
 * current hour into the wait that crosses into the next day at 3x speed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PresentationTests
{
    static AudioSource[] Sources() => Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None);
    static bool Playing(string clip) => Sources().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    static Camera Camera => Camera.main;

    /// <summary>Waits at 3x speed until just after the next day begins.</summary>
    static string NextDayAtTripleSpeed() =>
        "wait " + ((DayManager.DayDuration - DayManager.Instance.CurrentHour / 24f * DayManager.DayDuration) / 3f + 0.2f).ToString(System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void RightDragPansWithinTheBoundsAndTheWheelZoomsWithinItsLimits()
    {
        var game = new Game("Story").Do("mouse 960 540", "press right", "mouse 1060 640", "wait 2", "release right");
        // 100 pixels at 8 units over 540 pixels, doubled: the view follows the pointer
        Assert.Equal(4f - 1.4815f, Camera.transform.position.x, 2);
        Assert.Equal(-1.4815f, Camera.transform.position.y, 2);

        // Three full-screen drags push far past the limits, and the camera settles at (-50, -30).
        for (int i = 0; i < 3; i++) game.Do("mouse 0 0", "press right", "mouse 1920 1080", "release right");
        game.Do("wait 3");
        Assert.Equal(-50f, Camera.transform.position.x, 1);
        Assert.Equal(-30f, Camera.transform.position.y, 1);

        // Zoom is clamped between an orthographic size of 3 and 15.
        game.Do("scroll 1000", "wait 2");
        Assert.Equal(3f, Camera.orthographicSize, 2);
        game.Do("scroll -1000", "wait 2");
        Assert.Equal(15f, Camera.orthographicSize, 2);

        // Scrolling over the open shop does not zoom. Outside it, the same scroll takes the size
        // from 15 to 10.
        game.Do("click OpenShop", "enter Shop", "scroll 100", "wait 2");
        Assert.Equal(15f, Camera.orthographicSize, 2);
        game.Do("exit Shop", "scroll 100", "wait 2");
        Assert.Equal(10f, Camera.orthographicSize, 2);
    }

    [Fact]
    public void BackgroundLayerFollowsTheCameraByItsFactorScalesAndWraps()
    {
        var game = new Game("Story").Do("wait 0.1");
        var layer = game.Host.Find("Background").transform;
        float height = 15f, width = 10f;
        Vector3 camera = Camera.transform.position, start = layer.position;
        // The layer's top edge is its centre plus half its scaled height.
        float top = start.y + height * layer.localScale.y * 0.5f;
        game.Do("mouse 960 540", "press right", "mouse 1100 400", "wait 2", "release right", "wait 1");
        Assert.True(Camera.transform.position.y > camera.y);
        // Horizontally the layer moves by half of the camera's movement.
        Assert.Equal((Camera.transform.position.x - camera.x) * 0.5f, layer.position.x - start.x, 2);
        // The scale is halfway between size / 5 and 1.
        float scale = Mathf.Lerp(Camera.orthographicSize / 5f, 1f, 0.5f);
        Assert.Equal(scale, layer.localScale.x, 3);
        Assert.Equal(-32f, layer.position.y - height * layer.localScale.y * 0.5f, 2); // bottom at the lower bound, less the offset
        Assert.Equal(top + (Camera.transform.position.y - camera.y) * 0.7f, layer.position.y + height * layer.localScale.y * 0.5f, 2); // top kept

        // Zooming out grows the layer.
        game.Do("scroll -200", "wait 2");
        Assert.True(layer.localScale.x > scale);
        // After panning to the right edge at x = 50, the layer stays within one scaled width of
        // the camera, so it has wrapped rather than been left behind.
        game.Do("mouse 1920 540", "press right", "mouse 0 540", "mouse 1920 540", "mouse 0 540", "wait 3", "release right");
        Assert.Equal(50f, Camera.transform.position.x, 1);
        Assert.True(Mathf.Abs(Camera.transform.position.x - layer.position.x) < width * layer.localScale.x);
    }

    [Fact]
    public void MusicAdvancesTheStormHasItsPlaylistAndEventsPlayTheirSounds()
    {
        var game = new Game("Story").Do("wait 2.5");
        // The first track plays at 0.6 volume, and 28 s later the next track has taken over.
        var music = Sources().Single(s => s.isPlaying && s.clip.name == "MoonDust");
        Assert.Equal(0.6f, music.volume, 3);
        game.Do("wait 28");
        Assert.True(Playing("QuietCrater"));
        Assert.False(music.isPlaying);

        // The click sound ends within 1.2 s.
        game.Do("click MapButton");
        Assert.True(Playing("buttonClickNormal"));
        game.Do("wait 1.2");
        Assert.False(Playing("buttonClickNormal"));

        var generator = game.Find<RoomBase>("Generator");
        // Each room has its own loop source, placed at the room's position plus (4, 2).
        var loop = Sources().Single(s => s.clip.name == "Loop_" + RoomType.ManualGenerator);
        Assert.Equal(generator.transform.position + new Vector3(4, 2, 0), loop.transform.position);
        Assert.True(loop.isPlaying);
        Assert.Equal(0.5f * 0.4f, loop.volume, 3); // zoom 8: 40 % of the way from 10 to 5
        // Zooming in raises the loop's volume, zooming far out stops it, and zooming back in
        // restarts it.
        game.Do("scroll 40", "wait 3");
        Assert.Equal(0.5f * 0.8f, loop.volume, 2);
        game.Do("scroll -100", "wait 3");
        Assert.False(loop.isPlaying);
        game.Do("scroll 100", "wait 3");
        Assert.True(loop.isPlaying);
        // Emptying the generator stops its loop. The hub's loop keeps playing even when the hub is
        // empty.
        generator.EvacuateAllPioneersTo(game.Find<RoomBase>("Hub"));
        Assert.False(loop.isPlaying);
        game.Find<RoomBase>("Hub").EvacuateAllPioneersTo(generator);
        Assert.True(Sources().Single(s => s.clip.name == "Loop_" + RoomType.Hub).isPlaying); // automated: works with nobody in it

        // Day 13 rolling into the storm plays both the new-day and storm-start sounds, and 3 s
        // later the storm's own track.
        DayManager.Instance.DayCount = 13;
        game.Do("click Speed3", NextDayAtTripleSpeed());
        Assert.True(Playing("newDayStart") && Playing("solarStormStart"));
        game.Do("wait 3");
        Assert.True(Playing("SolarWind"));
        GameManager.Instance.NotifyFoodDepleted();
        Assert.True(Playing("crisisWarning"));
        // Day 15 rolling over ends the storm and plays the victory sound together with it.
        DayManager.Instance.DayCount = 15;
        game.Do(NextDayAtTripleSpeed());
        Assert.True(Playing("solarStormEnd") && Playing("gameVictory"));
        // Back at normal speed after the storm, the usual music returns.
        game.Do("click Speed1", "wait 3");
        Assert.True(Playing("QuietCrater") || Playing("MoonDust"));
    }

    [Fact]
    public void GameOverStopsTheMusicAndAPauseGivesBackTheEffectsLevel()
    {
        var game = new Game("Story").Do("wait 3");
        // Resume with no pause before it leaves -12 as it is. Pause sets -80, and Resume restores
        // the saved -12.
        Kit.Mixer.SetFloat("SFXVolume", -12f);
        game.Do("click Resume"); // with no pause before it, changes nothing
        Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float level) && level == -12f);
        game.Do("click Pause");
        Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float paused) && paused == -80f);
        game.Do("click Pause", "click Resume");
        Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float resumed) && resumed == -12f);
        // When effects were already at -80, Resume leaves them silent.
        Kit.Mixer.SetFloat("SFXVolume", -80f); // effects set to silence
        game.Do("click Pause", "click Resume");
        Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float silent) && silent == -80f);

        // TriggerGameOver plays its sound, and within 5 s no source named MusicSource is still
        // playing.
        GameManager.Instance.TriggerGameOver("test");
        Assert.True(Playing("gameOver"));
        game.Do("wait 5");
        Assert.DoesNotContain(Sources(), s => s.isPlaying && s.name.StartsWith("MusicSource"));
    }

    [Fact]
    public void SettingsApplyAtOnceAreSavedAndComeBackAtTheNextStart()
    {
        // A unique prefs file is shared by both Game runs below, so the second reads what the
        // first saved.
        string prefs = Path.Combine(Path.GetTempPath(), "spacebase-tests", System.Guid.NewGuid() + ".txt");
        // Music 0.5 gives 20·log10(0.5) ≈ -6.02 dB and Effects 0.1 gives -20 dB. Resolution 0
        // means 1280 × 720, and Fps 3 means 144.
        var game = new Game(null, prefs).Do("set Resolution 0", "set Fps 3", "set Fullscreen off", "set Music 0.5", "set Effects 0.1");
        void Applied()
        {
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.False(Screen.fullScreen);
            Assert.Equal(144, Application.targetFrameRate);
            Assert.True(Kit.Mixer.GetFloat("MusicVolume", out float musicDb));
            Assert.Equal(-6.02f, musicDb, 2);
            Assert.True(Kit.Mixer.GetFloat("SFXVolume", out float sfxDb));
            Assert.Equal(-20f, sfxDb, 2);
        }
        Applied();

        // The mixer and frame rate are reset before the second Game, so only the saved prefs can
        // bring the values back.
        Kit.Mixer.SetFloat("MusicVolume", 0f);
        Kit.Mixer.SetFloat("SFXVolume", 0f);
        Application.targetFrameRate = -1;
        game = new Game(null, prefs);
        Applied();
        // The settings controls also show the loaded values.
        Assert.Equal("1280 x 720", game.Text("Resolution/Caption"));
        Assert.Equal("144 FPS", game.Text("Fps/Caption"));
        Assert.False(game.Find<Toggle>("Fullscreen").isOn);
        Assert.Equal(0.5f, game.Find<Slider>("Music").value);
        Assert.Equal(0.1f, game.Find<Slider>("Effects").value);
    }

    [Fact]
    public void TheCanvasGetsTheMainCamera()
    {
        var game = new Game("Story");
        // The canvas renders through the main camera.
        Assert.Same(Camera, game.Find<Canvas>("Canvas").worldCamera);
    }
}
