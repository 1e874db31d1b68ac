// Stand-in for the Unity engine: logging, application, audio, animator, camera, rendering assets,
// JSON, resources, colliders and the inspector attributes. Sound and pictures are printed, not played.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>Where the save lives: the setting PERSISTENT_DATA_PATH, else a folder in the user's local data.</summary>
        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "racer");

        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine($"[Sound] {clip.name} at volume {volumeScale * AudioListener.volume}");
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Raised on each trigger, where the host plays what the animation clip would.</summary>
        public event Action<string> Triggered;

        public void SetTrigger(string name)
        {
            Console.WriteLine($"[Animator] {gameObject.name}: {name}");
            Triggered?.Invoke(name);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/path.* beside the program.</summary>
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            // T must be a text asset here, while Unity's Resources.Load loads any asset type.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new T { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are written and read too, and private fields marked SerializeField are
        /// not, while Unity's JsonUtility handles only fields: public ones and those marked
        /// SerializeField.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Axis-aligned overlap of the two boxes, scaled by their objects' scale.</summary>
        internal bool Overlaps(BoxCollider other)
        {
            // Rotation is ignored and only the object's own localScale counts, not its parents',
            // while Unity's box colliders turn and scale with the whole transform.
            Vector3 d = transform.position + center - other.transform.position - other.center;
            return Math.Abs(d.x) * 2 < Extent(this).x + Extent(other).x
                && Math.Abs(d.y) * 2 < Extent(this).y + Extent(other).y
                && Math.Abs(d.z) * 2 < Extent(this).z + Extent(other).z;
        }

        static Vector3 Extent(BoxCollider b) => new Vector3(b.size.x * b.transform.localScale.x, b.size.y * b.transform.localScale.y, b.size.z * b.transform.localScale.z);
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
