// Stand-in for Unity's rendering, animation, audio and video types: plain stand-ins that hold their
// state. Nothing is drawn or heard; a sound plays for its clip's length, and a video ends at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float length) { this.length = length; }
        public float length { get; }
    }

    /// <summary>Holds its parameters and the state it was told to play; no clips run.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        string stateName = "";

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name) => (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? ""));

        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public void Play(string stateName) => this.stateName = stateName ?? "";
        /// <summary>No clip is loaded, so the current state lasts no time.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(0f);
    }

    public enum WrapMode { Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>A curve with no keys (the scene's keys are not on these machines): it evaluates to 0.</summary>
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0f;
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    /// <summary>Plays for its clip's length in unscaled time (or until stopped, when it loops).</summary>
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startTime;     // when the clip started (after any delay), in Time.unscaledTime
        float pausedAt;      // how far into the clip it was paused
        float volumeField = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }

        public bool isPlaying => playing && isActiveAndEnabled && clip != null
            && (loop || Time.unscaledTime < startTime + clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            // Play on a paused source resumes it, as in Unity.
            startTime = paused ? Time.unscaledTime - pausedAt : Time.unscaledTime;
            playing = true;
            paused = false;
        }

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            startTime = Time.unscaledTime + Math.Max(0f, delay);
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            pausedAt = Math.Max(0f, Time.unscaledTime - startTime);
            playing = false;
            paused = true;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }

    /// <summary>A sound. A blank one (no file) lasts no time.</summary>
    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    public class Texture : Object
    {
        internal int widthField, heightField;
        internal Texture() { }
        public int width => widthField;
        public int height => heightField;
    }

    /// <summary>Keeps the image's bytes; LoadImage reads the size from a PNG or JPEG header.</summary>
    public class Texture2D : Texture
    {
        byte[] data;

        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            widthField = width;
            heightField = height;
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || !ImageSize(data, out int w, out int h)) return false;
            this.data = data;
            widthField = w;
            heightField = h;
            return true;
        }

        /// <summary>The loaded image's bytes; a texture with none gives its RGBA32 size in zeros.</summary>
        public byte[] GetRawTextureData() => data ?? new byte[Math.Max(0, widthField * heightField * 4)];

        /// <summary>A loaded PNG's bytes; any other texture, whose pixels are not held here, as a
        /// black PNG of its size.</summary>
        public byte[] EncodeToPNG() => data != null && data.Length > 8 && data[0] == 0x89 && data[1] == 'P'
            ? data : ScreenCapture.BlankPng(width, height);

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then the IHDR chunk with width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
                && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to the first start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < d.Length)
                {
                    if (d[i] != 0xFF) return false;
                    byte m = d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += 2; continue; }
                    int len = d[i + 2] << 8 | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        if (i + 8 >= d.Length) return false;
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Renderer owner;

        internal Material() { }

        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) => floats[name] = value;

        /// <summary>The renderer's own copy of a material, as Renderer.material makes it.</summary>
        internal static Material InstanceFor(Renderer renderer, Material source)
        {
            var m = new Material
            {
                name = (Object.IsNull(source) ? "Default-Material" : source.name) + " (Instance)",
                owner = renderer,
            };
            if (!Object.IsNull(source))
            {
                m.color = source.color;
                m.mainTexture = source.mainTexture;
                foreach (var f in source.floats) m.floats[f.Key] = f.Value;
            }
            return m;
        }
    }

    public class Renderer : Component
    {
        Material materialField;

        /// <summary>This renderer's own material, copied from the shared one on first use.</summary>
        public Material material
        {
            get
            {
                if (Object.IsNull(materialField) || materialField.owner != this)
                    materialField = Material.InstanceFor(this, materialField);
                return materialField;
            }
        }

        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Collider2D : Behaviour { }

    public static class ColorUtility
    {
        static readonly Dictionary<string, uint> named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = 0xFF0000, ["cyan"] = 0x00FFFF, ["blue"] = 0x0000FF, ["darkblue"] = 0x0000A0,
            ["lightblue"] = 0xADD8E6, ["purple"] = 0x800080, ["yellow"] = 0xFFFF00, ["lime"] = 0x00FF00,
            ["fuchsia"] = 0xFF00FF, ["white"] = 0xFFFFFF, ["silver"] = 0xC0C0C0, ["grey"] = 0x808080,
            ["black"] = 0x000000, ["orange"] = 0xFFA500, ["brown"] = 0xA52A2A, ["maroon"] = 0x800000,
            ["green"] = 0x008000, ["olive"] = 0x808000, ["navy"] = 0x000080, ["teal"] = 0x008080,
            ["aqua"] = 0x00FFFF, ["magenta"] = 0xFF00FF,
        };

        /// <summary>Reads #RGB, #RGBA, #RRGGBB, #RRGGBBAA or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                if (!named.TryGetValue(htmlString, out uint rgb)) return false;
                color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
                return true;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint v))
                return false;
            if (hex.Length == 6) v = v << 8 | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
namespace UnityEngine.Video
{
    /// <summary>A video ends at once: Play raises loopPointReached at the start of the next frame,
    /// unless the player is paused or destroyed before then.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static readonly HashSet<VideoPlayer> playing = new HashSet<VideoPlayer>(ReferenceEqualityComparer.Instance);
        readonly List<EventHandler> endHandlers = new List<EventHandler>();

        static VideoPlayer() { Lifecycle.BeforeFrame += EndVideos; }

        public event EventHandler loopPointReached
        {
            add { if (value != null) endHandlers.Add(value); }
            remove { endHandlers.Remove(value); }
        }

        public void Play() => playing.Add(this);
        public void Pause() => playing.Remove(this);

        static void EndVideos()
        {
            var ended = playing.ToArray();
            playing.Clear();
            foreach (var vp in ended)
            {
                if (vp == null) continue;
                foreach (var handler in vp.endHandlers.ToArray())
                {
                    try { handler(vp); }
                    catch (Exception e) { Lifecycle.Report(e); }
                }
            }
        }
    }
}
// src/ imports these namespaces but takes nothing from them: each is declared by a marker.
namespace UnityEngine.Audio { internal static class AudioNamespaceMarker { } }
namespace UnityEngine.Playables { internal static class PlayablesNamespaceMarker { } }
