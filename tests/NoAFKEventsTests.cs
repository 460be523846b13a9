/*
 * Runs the plugin against stubbed game classes and checks its behaviour from outside. Each test
 * starts with no config file, captures console output, and registers one player ZDO named Alice
 * with a fresh ZNet. It then loads the plugin by sending Awake and advances simulated time by
 * calling FixedUpdate in fixed 0.02 s steps. Results are read from the plugin's afkPlayers, the
 * config file, Harmony patch info, RandEventSystem.CheckBase and counted log lines. Dispose sends
 * OnDestroy so patches do not carry into the next test, which assumes every test has called Load.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;
using Plugin = NoAFKEvents.NoAFKEvents;
// One class, as the tests share static state.
public class NoAFKEventsTests : IDisposable
{
    private const string ConfigPath = "BepInEx/config/PluginMaker.NoAFKEvents.cfg";
    private readonly StringWriter log = new StringWriter();
    private readonly ZDO player = new ZDO();
    private Plugin plugin;
    public NoAFKEventsTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // Removing the file makes Bind write and use the defaults unless a test writes its own
        // values first.
        File.Delete(ConfigPath);
        // The stub logger prints with Console.WriteLine, so every log line ends up in this writer
        // for Lines to count.
        Console.SetOut(log);
        Time.deltaTime = 0.02f;
        Time.timeSinceLevelLoad = 0;
        player.Set("playerName", "Alice");
        ZNet.instance = new ZNet();
        ZNet.instance.GetAllCharacterZDOS().Add(player);
    }
    public void Dispose() => plugin.SendMessage("OnDestroy");
    private void Load()
    {
        plugin = new Plugin();
        plugin.SendMessage("Awake");
    }
    private void Run(float seconds)
    {
        // Each iteration advances the clock by one 0.02 s step, so Run(400) makes about 20000
        // FixedUpdate calls.
        for (var end = Time.timeSinceLevelLoad + seconds; Time.timeSinceLevelLoad < end; Time.timeSinceLevelLoad += Time.deltaTime)
            plugin.SendMessage("FixedUpdate");
    }
    private static bool CheckBase(Vector3 position) =>
        RandEventSystem.CheckBase(new RandomEvent { m_name = "raid" }, new RandEventSystem.PlayerEventData { position = position });
    private int Lines(string text) => log.ToString().Split('\n').Count(l => l.Contains(text));
    [Fact]
    public void LoadBindsDefaultSettingsAndAppliesPatches()
    {
        Load();
        Assert.Equal((300f, 30f), (Plugin.afkTime.Value, Plugin.checkFrequency.Value));
        Assert.Contains("AFK Time (s) = 300", File.ReadAllText(ConfigPath));
        // Exactly one CheckBase postfix and one Game.Start prefix show the patches were applied
        // once.
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(RandEventSystem), "CheckBase")).Postfixes);
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(Game), "Start")).Prefixes);
    }
    [Fact]
    public void SettingsEditedInConfigFileApply()
    {
        File.WriteAllText(ConfigPath, "AFK Time (s) = 10\nCheck Frequency (s) = 5\n");
        Load();
        // Running 25 s covers the 10 s AFK time plus more than one 5 s check, which the 300 s
        // default could not reach.
        Run(25);
        Assert.Contains(player, plugin.afkPlayers);
    }
    [Fact]
    public void StillPlayerIsLoggedAfkOnceAndMovingEndsIt()
    {
        Load();
        Run(400);
        // The player stays still for 400 s, which exceeds the 300 s AFK time plus a 30 s check,
        // yet the message is logged only once.
        Assert.Equal(1, Lines("Player is AFK (Alice)"));
        player.SetPosition(new Vector3(5, 0, 0));
        // 31 s spans one full 30 s check interval after the move.
        Run(31);
        Assert.Equal(1, Lines("Player is no longer AFK (Alice)"));
        Assert.Empty(plugin.afkPlayers);
    }
    [Fact]
    public void EventIsPreventedOnlyNearAfkPlayer()
    {
        var net = ZNet.instance;
        // With no ZNet instance, the first checks find no players, so the raid is still allowed
        // until the instance is restored.
        ZNet.instance = null;
        Load();
        Run(31);
        Assert.True(CheckBase(player.GetPosition()));
        ZNet.instance = net;
        Run(400);
        Assert.False(CheckBase(player.GetPosition()));
        Assert.Equal(1, Lines("prevented random event (raid)"));
        // A point 10 units along x is still allowed, so prevention is tied to the AFK player's
        // position.
        Assert.True(CheckBase(new Vector3(10, 0, 0)));
    }
    [Fact]
    public void NewGameForgetsTrackedPlayers()
    {
        Load();
        Run(400);
        new Game().SendMessage("Start");
        Assert.Empty(plugin.afkPlayers);
        Run(31);
        // Game.Start clears tracking, so Alice is reported as not yet registered again, giving two
        // such lines in all.
        Assert.Equal(2, Lines("not yet registered (Alice)"));
    }
    [Fact]
    public void UnloadRemovesPatches()
    {
        Load();
        Run(400);
        plugin.SendMessage("OnDestroy");
        // After unloading, the event is allowed even at the AFK player's position.
        Assert.True(CheckBase(player.GetPosition()));
    }
}
