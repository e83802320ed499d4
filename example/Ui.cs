// Part of the player: small helpers that make the scenes' UI objects the way a Unity scene holds
// them (RectTransforms under a canvas, texts, images, buttons wired to their handlers).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    static class Ui
    {
        /// <summary>A UI object (with a RectTransform) under parent, with the given components.</summary>
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            return Make(name, parent.transform, components);
        }

        /// <summary>A root canvas.</summary>
        public static GameObject Canvas(string name)
        {
            return Make(name, (Transform)null, typeof(Canvas));
        }

        public static GameObject Panel(GameObject parent, string name, bool active = true)
        {
            GameObject go = Make(name, parent);
            go.SetActive(active);
            return go;
        }

        /// <summary>A Text; with a key it shows that key's localized value (LocalizedText).</summary>
        public static Text Text(GameObject parent, string name, string key = null)
        {
            GameObject go = Make(name, parent, typeof(Text));
            if (key != null) go.AddComponent<LocalizedText>().key = key;
            return go.GetComponent<Text>();
        }

        public static Image Image(GameObject parent, string name, Sprite sprite = null)
        {
            var image = Make(name, parent, typeof(Image)).GetComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        /// <summary>A button (Image + Button) with an optional localized label child "Text".</summary>
        public static Button Button(GameObject parent, string name, string labelKey = null, Sprite sprite = null)
        {
            GameObject go = Make(name, parent, typeof(Image), typeof(Button));
            go.GetComponent<Image>().sprite = sprite;
            if (labelKey != null) Text(go, "Text", labelKey);
            return go.GetComponent<Button>();
        }

        /// <summary>Wires a button to target.method (with a fixed argument), as the inspector does.</summary>
        public static Button On(this Button button, Object target, string method, object argument = null)
        {
            if (argument == null) button.onClick.AddPersistentListener(target, method, null);
            else button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        /// <summary>Wires a button to show or hide an object (GameObject.SetActive).</summary>
        public static Button Shows(this Button button, GameObject target, bool active)
        {
            button.onClick.AddPersistentListener(target, "SetActive", active);
            return button;
        }

        public static Toggle Toggle(GameObject parent, string name, string labelKey = null, bool isOn = false)
        {
            GameObject go = Make(name, parent, typeof(Image), typeof(Toggle));
            if (labelKey != null) Text(go, "Text", labelKey);
            var toggle = go.GetComponent<Toggle>();
            toggle.isOn = isOn;
            return toggle;
        }

        public static Slider Slider(GameObject parent, string name, string labelKey = null)
        {
            GameObject go = Make(name, parent, typeof(Slider));
            if (labelKey != null) Text(go, "Text", labelKey);
            return go.GetComponent<Slider>();
        }

        /// <summary>A prefab asset holding one UI object built by make.</summary>
        public static GameObject Prefab(string name, Action<GameObject> make)
        {
            return Engine.MakePrefab(() =>
            {
                GameObject go = Make(name, (Transform)null);
                make(go);
                return go;
            });
        }
    }

    /// <summary>Blank placeholder art: a named sprite for what a Unity scene would show.</summary>
    static class Art
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static Sprite Sprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s) || s == null)
            {
                var texture = new Texture2D(1, 1) { name = name };
                sprites[name] = s = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            }
            return s;
        }
    }
}
