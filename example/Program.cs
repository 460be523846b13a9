// The start: plays the host. Each argument is a player; a name ending in '*' walks.
using UnityEngine;
var plugin = new NoAFKEvents.NoAFKEvents();
plugin.SendMessage("Awake");
ZNet.instance = new ZNet();
var players = ZNet.instance.GetAllCharacterZDOS();
foreach (var name in args)
{
    // Each argument becomes a player ZDO with the trailing '*' stripped, placed 10 units apart
    // along x.
    var zdo = new ZDO();
    zdo.Set("playerName", name.TrimEnd('*'));
    zdo.SetPosition(new Vector3(players.Count * 10, 0, 0));
    players.Add(zdo);
}
new Game().SendMessage("Start");
Time.deltaTime = 0.02f;
// 30000 steps of 0.02 s simulate 600 s of play.
for (int step = 1; step <= 30000; step++)
{
    Time.timeSinceLevelLoad = step * Time.deltaTime;
    for (int i = 0; i < args.Length; i++)
        if (args[i].EndsWith('*')) players[i].SetPosition(new Vector3(i * 10, 0, step * 0.01f));
    plugin.SendMessage("FixedUpdate");
}
foreach (var zdo in players)
{
    // After the run, this asks whether a raid at each player's position would pass the base check.
    var allowed = RandEventSystem.CheckBase(new RandomEvent { m_name = "raid" }, new RandEventSystem.PlayerEventData { position = zdo.GetPosition() });
    System.Console.WriteLine(zdo.GetString("playerName", "") + ": " + (allowed ? "allowed" : "prevented"));
}
plugin.SendMessage("OnDestroy");
