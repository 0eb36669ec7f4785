// Stand-in for Unity's input, time, screen, console, application and resources (UnityEngine),
// with the rendering components as plain placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { G, I, M, O }

    /// <summary>The host sets what goes down or up; each stays true for that one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static readonly HashSet<int> buttonsUp = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
    }

    public static class Screen
    {
        public const int width = 800;
        public const int height = 600;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    public static class Application
    {
        public static string persistentDataPath;
    }

    public static class Resources
    {
        /// <summary>A placeholder Material named by its path.</summary>
        public static Object Load(string path) { return new Material { name = path }; }
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Canvas : Behaviour { }

    public class ParticleSystem : Component { }

    public class ParticleSystemRenderer : Component
    {
        public Material material;
    }
}
