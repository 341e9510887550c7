using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>A fresh run of the example's host for one test: scenes loaded and driven by typed commands.</summary>
public sealed class Game
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Host Host;

    public Game(string mode = null, string prefsFile = null)
    {
        EngineHost.Reset();
        PlayerPrefs.FilePath = prefsFile ?? Path.Combine(Path.GetTempPath(), "spacebase-tests", Guid.NewGuid() + ".txt");
        Host = new Host(Output);
        if (mode != null) Do("click " + mode, "wait 0.1");
    }

    public Game Do(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
        Assert.Equal(0, EngineHost.ExceptionCount); // the game's messages threw nothing
        return this;
    }

    public T Find<T>(string name) => Host.Find(name).GetComponent<T>();
    public string Text(string name) => Find<TMP_Text>(name).text;
    public int Stock(ResourceType type) => MainBaseInventory.Instance.GetResourceCount(type);

    /// <summary>The mouse command that points at the centre of a grid cell.</summary>
    public string MouseOnCell(int x, int y) => "mouse " + At(new Vector3(x * GameplayScene.Cell + 2, y * GameplayScene.Cell + 2, 0));

    /// <summary>The screen position of a point of the world, for the mouse commands.</summary>
    public string At(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        return $"{p.x:0.##} {p.y:0.##}".Replace(',', '.');
    }
}
