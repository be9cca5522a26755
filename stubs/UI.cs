// The stand-in's UnityEngine.UI, UnityEngine.SceneManagement and TMPro parts (see UnityEngine.cs), not the engine.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        Color shown = Color.white;

        public Color color
        {
            get => shown;
            set
            {
                shown = value;
                Console.WriteLine(gameObject.name + ": " + value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The named scene replaces the live one at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;

        public void SetText(string value)
        {
            text = value;
            Console.WriteLine(gameObject.name + ": " + value);
        }
    }
}
