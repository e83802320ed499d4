// Part of the player: what several scenes hold alike (the sound controller, the web manager, the
// confirmation panel prefab).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class Common
    {
        /// <summary>
        /// Keyed by prefab name; being static, the entries outlive scene loads until Reset clears
        /// them.
        /// </summary>
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Forgets the prefabs of the previous run.</summary>
        public static void Reset() { prefabs.Clear(); }

        /// <summary>A prefab asset made once per run.</summary>
        public static GameObject Prefab(string name, System.Action<GameObject> make)
        {
            // Builds the prefab when the name is new, or when its stored object compares equal to
            // null, which Unity's equality also reports for a destroyed object. Otherwise the
            // cached object is returned and make is not called: a second ConfirmationPanel() call
            // gives the first one's object.
            if (!prefabs.TryGetValue(name, out GameObject p) || p == null) prefabs[name] = p = Ui.Prefab(name, make);
            return p;
        }

        /// <summary>
        /// Creates a named child holding one AudioSource; when clip is null, the source is left
        /// without a clip.
        /// </summary>
        static AudioSource Source(GameObject parent, string name, string clip = null)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local position, rotation and scale under the parent
            // instead of preserving its world placement.
            go.transform.SetParent(parent.transform, false);
            var source = go.AddComponent<AudioSource>();
            // Resources.Load takes a path under a Resources folder without the extension, for
            // example Sounds/ui/click, and returns null when no such clip exists.
            if (clip != null) source.clip = Resources.Load<AudioClip>(clip);
            return source;
        }

        /// <summary>The scene's SoundControl with its audio sources and their clips.</summary>
        public static SoundControl SoundControl()
        {
            var go = new GameObject("SoundControl");
            var sc = go.AddComponent<SoundControl>();
            // The array order is the index order in SoundAudioSources: click is 0 and tutorinfo is
            // 5.
            string[] ui = { "click", "mainclick", "newlevel", "shopbuy", "taskrefuse", "tutorinfo" };
            sc.SoundAudioSources = new AudioSource[ui.Length];
            for (int i = 0; i < ui.Length; i++) sc.SoundAudioSources[i] = Source(go, "UI_" + ui[i], "Sounds/ui/" + ui[i]);
            string[] battle = { "explode", "firstenemy", "win", "lose", "turretdeath", "energy", "setturret" };
            sc.BattleSources = new AudioSource[battle.Length];
            for (int i = 0; i < battle.Length; i++) sc.BattleSources[i] = Source(go, "Battle_" + battle[i], "Sounds/battle/" + battle[i]);
            // 23 walking sources, each made with no clip and named Walk_0 to Walk_22, set by
            // reflection through SetField.
            var walking = new AudioSource[23];
            for (int i = 0; i < walking.Length; i++) walking[i] = Source(go, "Walk_" + i);
            BridgeScene.SetField(sc, "EnemiesWalkingSources", walking);
            var music = new GameObject("Music");
            music.transform.SetParent(go.transform, false);
            // The music object gets an AudioSource but no clip here.
            sc.mainMusicSourceObject = music;
            sc.mainMusicSource = music.AddComponent<AudioSource>();
            return sc;
        }

        public static WebManager WebManager() { return new GameObject("WebManager").AddComponent<WebManager>(); }

        /// <summary>The confirmation window: text, accept and decline buttons and the ad offer toggle.</summary>
        public static GameObject ConfirmationPanel()
        {
            // Accept passes true and Decline passes false to the same two handlers, the sound
            // first and then the press.
            return Prefab("ConfirmationPanel", go =>
            {
                var cps = go.AddComponent<ConfirmationPanelScript>();
                go.AddComponent<Image>().sprite = Art.Sprite("panel");
                cps.confirmationText = Ui.Text(go, "Text");
                Button accept = Ui.Button(go, "Accept");
                cps.acceptButton = accept.gameObject;
                cps.acceptText = Ui.Text(accept.gameObject, "Text");
                accept.On(cps, "PlaySoundAccept", true).On(cps, "PressedAcceptButton", true);
                Button decline = Ui.Button(go, "Decline");
                cps.declineButton = decline.gameObject;
                cps.rejectText = Ui.Text(decline.gameObject, "Text");
                decline.On(cps, "PlaySoundAccept", false).On(cps, "PressedAcceptButton", false);
                cps.ShowAd = Ui.Toggle(go, "ShowAd", "adOffer");
            });
        }
    }
}
