// Stand-in for the game's classes (not rebuilt): the host fills in the players and calls these.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
public class ZDO
{
    private Vector3 position;
    private readonly Dictionary<string, string> strings = new();
    public Vector3 GetPosition() => position;
    public void SetPosition(Vector3 pos) => position = pos;
    public string GetString(string name, string defaultValue) => strings.TryGetValue(name, out var value) ? value : defaultValue;
    public void Set(string name, string value) => strings[name] = value;
}
public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    private readonly List<ZDO> players = new();
    public List<ZDO> GetAllCharacterZDOS() => players;
}
public class RandomEvent
{
    public string m_name;
}
public class RandEventSystem : MonoBehaviour
{
    public struct PlayerEventData
    {
        public Vector3 position;
    }
    // Every event passes; the plugin's postfix decides.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckBase(RandomEvent ev, PlayerEventData player) => true;
}
public class Game : MonoBehaviour
{
    private void Start() { }
}
