// Stand-in for the Unity engine (UnityEngine): plain objects and clips; nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        DontUnloadUnusedAsset = 32
    }

    public class Object
    {
        internal static readonly List<Object> spawned = new List<Object>();

        public string name;
        public HideFlags hideFlags;

        /// <summary>
        /// This only sees components added through AddComponent, none of which is ever removed, and
        /// it returns the last one added. Unity searches all loaded active objects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => spawned.OfType<T>().LastOrDefault();
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            spawned.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Collision
    {
        public Collision(GameObject gameObject) => this.gameObject = gameObject;

        public GameObject gameObject { get; }
    }

    public class AudioSource : Component
    {
        public float volume;
        public float spatialBlend;
        // Nothing is heard here: the clip played last stays in clip.
        public AudioClip clip;
    }

    public class AudioClip : Object
    {
        float[] data;
        public int samples, channels, frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, data.Length);
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, data.Length);
            return true;
        }
    }
}
