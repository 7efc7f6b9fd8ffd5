// Stand-in for the game engine (UnityEngine): only what the plugin calls.
namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to the console here; Unity's Debug.Log goes to the engine's own log.
        /// </summary>
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => (x, y, z).GetHashCode();
    }

    public class Transform
    {
        public Vector3 localScale = Vector3.one;
    }

    public enum KeyCode { None, E }
}
