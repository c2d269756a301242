// Stands in for the Unity engine: time, log, player, JSON and input, as the host sets them.
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        // Every step is a physics step of the fixed length.
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public static class Application
    {
        // A player, not the editor.
        public static bool isEditor => false;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Fields);
        }
        // Only the fields named in the input change.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            foreach (JsonProperty property in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                FieldInfo field = objectToOverwrite.GetType().GetField(property.Name);
                if (field != null)
                {
                    field.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, Fields));
                }
            }
        }
    }

    public enum KeyCode
    {
        LeftShift,
        RightShift
    }

    public class Gyroscope
    {
        public Vector3 rotationRate;
        public bool enabled;
    }

    // The host sets Axes, Buttons, KeysDown (for one step) and MouseButtons as the player's devices
    // would; a name never set reads as 0 or false.
    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly HashSet<string> Buttons = new HashSet<string>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly bool[] MouseButtons = new bool[3];
        public static Vector3 mousePosition;
        public static readonly Gyroscope gyro = new Gyroscope();

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetButton(string buttonName) => Buttons.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetMouseButton(int button) => MouseButtons[button];
        // Everything released and at rest.
        public static void ReleaseAll()
        {
            Axes.Clear();
            Buttons.Clear();
            KeysDown.Clear();
            System.Array.Clear(MouseButtons);
            mousePosition = new Vector3(0, 0, 0);
            gyro.rotationRate = new Vector3(0, 0, 0);
        }
    }
}
