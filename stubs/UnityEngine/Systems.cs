// Stand-in for the Unity engine's input, physics, animation, sound, GUI, resources, preferences,
// application, logging and web classes: only what src/ calls. Nothing is drawn or heard; the GUI
// records its controls for the host, and sounds and animations remember what they last played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>
        /// An unknown key name just gives false, unlike Unity, which throws an ArgumentException.
        /// </summary>
        public static bool GetKey(string name) { return Engine.keys.Contains(name); }

        public static bool anyKey { get { return Engine.keys.Count > 0; } }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 800;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component { }

    /// <summary>An axis-aligned box around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest box along the ray within the distance; a box the ray starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { direction.x / length, direction.y / length, direction.z / length };
            float nearest = maxDistance;
            foreach (BoxCollider box in Engine.objects.SelectMany(go => go.components.OfType<BoxCollider>()))
            {
                Vector3 c = box.transform.position + box.center;
                float[] min = { c.x - box.size.x / 2, c.y - box.size.y / 2, c.z - box.size.z / 2 };
                float[] max = { c.x + box.size.x / 2, c.y + box.size.y / 2, c.z + box.size.z / 2 };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter > 0 && enter <= exit && enter <= nearest)
                {
                    nearest = enter;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Renderer : Behaviour { }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        static readonly List<string> names = new List<string>();
        public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        /// <summary>
        /// Gives the name's index in first-seen order, so ids run 0, 1, 2 and so on within one run,
        /// unlike Unity, which returns a hash of the name that is the same in every run.
        /// </summary>
        public static int StringToHash(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        public static string NameOf(int id) { return names[id]; }

        public void SetBool(int id, bool value) { bools[id] = value; }

        public void SetFloat(int id, float value) { floats[id] = value; }
    }

    public class Animation : Behaviour
    {
        public string playing;

        /// <summary>
        /// Always true, even when there is no such clip, unlike Unity, which returns false when the
        /// animation cannot be played.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { played.Add(clip); }

        public void Stop() { }
    }

    public class Texture : Object { }

    /// <summary>The stand-in renderer's screen is blank, so a read texture is all zeros.</summary>
    public class Texture2D : Texture
    {
        readonly int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
                for (int row = 0; row < height; row++) z.Write(new byte[1 + width * 4], 0, 1 + width * 4);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(chunk, data.Length + 8, ~crc);
            png.Write(chunk, 0, chunk.Length);
        }

        static void BigEndian(byte[] buffer, int at, uint value)
        {
            for (int i = 0; i < 4; i++) buffer[at + i] = (byte)(value >> (24 - 8 * i));
        }
    }

    public class GUIStyle { }

    public class GUILayoutOption { }

    /// <summary>Each control is recorded for the host; a button is true in the frame after the host pressed it.</summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Matrix4x4 matrix;
        public static Color backgroundColor;
        public static Color color = Color.white;

        public static bool Button(Rect position, Texture image) { return Engine.Control("button", image.name); }

        public static void DrawTexture(Rect position, Texture image) { Engine.Control("texture", image.name); }

        public static void Label(Rect position, string text) { Engine.Control("label", text); }

        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Engine.Control("window", text);
            func(id);
            return clientRect;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { Engine.Control("label", text); }

        public static bool Button(string text) { return Engine.Control("button", text); }

        public static string TextField(string text) { return Engine.Field("field", text, text); }

        public static string PasswordField(string password, char maskChar)
        {
            return Engine.Field("password", new string(maskChar, password.Length), password);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object prefab;
            return Engine.resources.TryGetValue(path, out prefab) ? prefab : null;
        }
    }

    /// <summary>Kept in the host's file, one key=value a line, so it outlives the program.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> Read()
        {
            return File.Exists(Engine.prefsFile)
                ? File.ReadAllLines(Engine.prefsFile).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        public static int GetInt(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? int.Parse(value) : 0;
        }

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value.ToString();
            File.WriteAllLines(Engine.prefsFile, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        /// <summary>
        /// The level is always reported as 0, and LoadLevel below ignores its index and rebuilds
        /// the one scene the host loaded, whereas Unity switches to the numbered level and reports
        /// it.
        /// </summary>
        public static int loadedLevel { get { return 0; } }

        public static void Quit() { Engine.quit = true; }

        /// <summary>At the end of the frame every object is destroyed and the scene built again.</summary>
        public static void LoadLevel(int index) { Engine.reload = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) { content.Add(new StringContent(value ?? string.Empty), fieldName); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var file = new ByteArrayContent(contents);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(file, fieldName, fileName);
        }
    }

    /// <summary>Makes its request for real and waits for the answer, so it is done when made.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        public string text = string.Empty;
        public string error;

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, form.content).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (HttpRequestException e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }
    }
}
