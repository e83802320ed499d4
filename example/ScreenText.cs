// Part of the player: the screen as text. Every active UI element under the canvases with
// something to show (its text, its image's sprite, a button's state, a toggle or a slider) is
// one line, named by its path; siblings of the same name are told apart by "#2", "#3"... Then one
// line for the music, then the battle field.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class ScreenText
    {
        static IEnumerable<GameObject> Canvases()
        {
            return Object.FindObjectsOfType<Canvas>().Select(c => c.gameObject).Where(g => g.transform.parent == null);
        }

        /// <summary>Each active element under the canvases with its path, in hierarchy order.</summary>
        static IEnumerable<KeyValuePair<string, GameObject>> Elements()
        {
            foreach (GameObject canvas in Canvases())
                foreach (KeyValuePair<string, GameObject> e in Walk(canvas, canvas.name))
                    yield return e;
        }

        static IEnumerable<KeyValuePair<string, GameObject>> Walk(GameObject go, string path)
        {
            yield return new KeyValuePair<string, GameObject>(path, go);
            var seen = new Dictionary<string, int>();
            foreach (Transform child in go.transform)
            {
                GameObject c = child.gameObject;
                seen[c.name] = seen.TryGetValue(c.name, out int n) ? n + 1 : 1;
                if (!c.activeSelf) continue;
                string name = seen[c.name] == 1 ? c.name : c.name + "#" + seen[c.name];
                foreach (KeyValuePair<string, GameObject> e in Walk(c, path + "/" + name)) yield return e;
            }
        }

        /// <summary>The active element at that path from a canvas, or else the first whose path ends with it.</summary>
        public static GameObject Find(string path)
        {
            List<KeyValuePair<string, GameObject>> all = Elements().ToList();
            foreach (KeyValuePair<string, GameObject> e in all)
                if (e.Key == path) return e.Value;
            foreach (KeyValuePair<string, GameObject> e in all)
                if (e.Key.EndsWith("/" + path)) return e.Value;
            return null;
        }

        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, GameObject> e in Elements())
            {
                string line = Describe(e.Value);
                if (line.Length > 0) sb.Append(e.Key).Append(':').Append(line).AppendLine();
            }
            // The music SoundControl plays: its clip, whether it plays, its volume.
            AudioSource music = SoundControl.Instance != null ? SoundControl.Instance.mainMusicSource : null;
            if (music != null)
                sb.Append("music ").Append(music.clip != null ? music.clip.name : "none").Append(music.isPlaying ? ", playing" : ", stopped")
                  .Append(", volume ").Append(music.volume.ToString("0.##", CultureInfo.InvariantCulture)).AppendLine();
            sb.Append(Field.Describe());
            return sb.ToString();
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                sb.Append(" [").Append(image.sprite.name).Append(']');
                if (image.type == Image.Type.Filled) sb.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            var button = go.GetComponent<Button>();
            if (button != null && button.enabled) sb.Append(button.interactable ? " (button)" : " (button, off)");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(toggle.isOn ? " (toggle on)" : " (toggle off)");
            var slider = go.GetComponent<Slider>();
            if (slider != null) sb.Append(" (slider ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(')');
            return sb.ToString();
        }
    }
}
