// Stand-in for Unity's data holders: animator parameters, renderers, materials, textures, camera, audio.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's enum also has AnimatePhysics, which this stub leaves out.
    /// </summary>
    public enum AnimatorUpdateMode { Normal, UnscaledTime = 2 }

    // Keeps its parameters; a trigger is a bool that stays set until ResetTrigger (nothing consumes it).
    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode;
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Any parameter name is accepted and stored, and an unset one reads as 0 or false; Unity
        /// warns about a name its controller lacks.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.GetValueOrDefault(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] materials = new Material[0];
        // Copies in and out, as Unity does.
        public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }
        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Material : Object { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here; Unity keeps it as depth.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot is dropped here; Unity's sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public void Render() { } // nothing is drawn in the stand-in
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays for clip.length seconds of Time.time (for ever when looping); makes no sound.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float end, left;
        public bool isPlaying => playing && !paused && (loop || Time.time < end);
        public void Play() { playing = clip != null; paused = false; end = Time.time + (clip != null ? clip.length : 0); }
        public void Pause() { if (isPlaying) { paused = true; left = end - Time.time; } }
        public void UnPause() { if (paused) { paused = false; end = Time.time + left; } }
    }
}
