// A plain stand-in of Unity's engine: input, time, the camera, values and rendered components.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Q, W,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button4, Joystick1Button6,
        Joystick1Button7, Joystick1Button9, Joystick1Button10, Joystick1Button11, Joystick1Button13
    }

    /// <summary>
    /// Press and SetAxis are the player's way in: a key is down only in the frame it is pressed,
    /// an axis holds its value until it is set again.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            axes.TryGetValue(axisName, out value);
            return value;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static void Press(KeyCode key)
        {
            down.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string dataPath
        {
            get { return System.AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }
    }

    /// <summary>
    /// Orthographic: screen point (0,0) is the bottom-left corner of the view.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1920, pixelHeight = 1080;

        public static Camera main
        {
            get { return PlayerLoop.Active(PlayerLoop.roots).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfWidth = orthographicSize * pixelWidth / pixelHeight;
            return transform.position + new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth,
                (position.y / pixelHeight * 2 - 1) * orthographicSize, position.z);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }
}
