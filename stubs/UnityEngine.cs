// Stand-in for the game engine (not rebuilt): the host sends its messages and sets its time.
using System.Reflection;
namespace UnityEngine;
public class MonoBehaviour
{
    public void SendMessage(string methodName) =>
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}
public static class Time
{
    public static float deltaTime, timeSinceLevelLoad;
}
public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public float sqrMagnitude => x * x + y * y + z * z;
    public static float SqrMagnitude(Vector3 v) => v.sqrMagnitude;
}
