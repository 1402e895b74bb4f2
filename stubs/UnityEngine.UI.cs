// Stand-in for Unity's UI, EventSystem and SceneManager (part of the Unity stand-in, not Unity itself):
// plain components that hold what src/ sets and reads, and scene loading by the builders the start registers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class RawImage : Component
    {
        public Material material;
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What builds each scene, by name; the start fills it, as Unity's build settings list the scenes.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>Destroys every object that is not kept, then builds the scene asked for.</summary>
        internal static void Apply()
        {
            if (pending == null) return;
            var sceneName = pending;
            pending = null;
            foreach (var go in PlayerLoop.objects.ToArray())
            {
                if (!go.kept && go.transform.parent == null) go.Remove();
            }
            builders[sceneName]();
        }
    }
}

namespace UnityEngine.Events { }

namespace TMPro { }
