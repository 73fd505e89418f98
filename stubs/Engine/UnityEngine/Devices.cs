// Stand-in for Unity (UnityEngine): Time, Input, Screen, Application, Debug and an orthographic Camera.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Unlike Unity, deltaTime is never capped here. Unity limits it by
            // Time.maximumDeltaTime, while here a long host step gives an equally long scaled
            // step.
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    // Holds what the host sets; button Down/Up hold for the one frame after the state changed.
    public static class Input
    {
        static readonly bool[] wanted = new bool[8], held = new bool[8], down = new bool[8], up = new bool[8];

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// The value stays until the host sets it again, because Advance never clears it, whereas
        /// Unity reports only the current frame's scroll.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; set; }

        // Stand-in only.
        public static void SetMouseButton(int button, bool down) => wanted[button] = down;

        public static bool GetMouseButton(int button) => Valid(button) && held[button];

        public static bool GetMouseButtonDown(int button) => Valid(button) && down[button];

        public static bool GetMouseButtonUp(int button) => Valid(button) && up[button];

        static bool Valid(int button) => button >= 0 && button < held.Length;

        internal static void Advance()
        {
            for (int i = 0; i < held.Length; i++)
            {
                down[i] = wanted[i] && !held[i];
                up[i] = !wanted[i] && held[i];
                held[i] = wanted[i];
            }
        }

        internal static void Reset()
        {
            Array.Clear(wanted);
            Array.Clear(held);
            Array.Clear(down);
            Array.Clear(up);
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable and have fixed defaults. In Unity, Screen.width and height are
        /// read-only and give the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string absoluteURL { get; set; } = "";

        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static bool isEditor => false;

        public static void Quit() => EngineLoop.QuitRequested = true;

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    // Each call only raises Application.logMessageReceived; nothing is printed.
    public static class Debug
    {
        public static void Log(object message) => Application.Log(Text(message), "", LogType.Log);

        public static void LogWarning(object message) => Application.Log(Text(message), "", LogType.Warning);

        public static void LogError(object message) => Application.Log(Text(message), "", LogType.Error);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception)
            => Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);

        static string Text(object message) => message?.ToString() ?? "Null";
    }

    // Orthographic only: the view looks along the camera's forward axis, orthographicSize is half the view height.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // This takes the first active, enabled Camera in component order, whatever its
                // tag, whereas Unity's Camera.main picks only a camera tagged MainCamera.
                foreach (Component c in EngineLoop.components)
                    if (c is Camera camera && camera.isActiveAndEnabled)
                        return camera;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            return new Vector3(Screen.width / 2f + local.x * pixelsPerUnit, Screen.height / 2f + local.y * pixelsPerUnit, local.z);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                Debug.LogError("Assertion failed. " + message);
        }
    }
}
