// Part of the player: the scenes and prefabs it builds, registered with the engine.
using UnityEngine;

namespace Example
{
    static partial class Scenes
    {
        public static void Register()
        {
            Common.Reset();
            Engine.RegisterScene("Loader", LoaderScene.Build);
            Engine.RegisterScene("Bridge", BridgeScene.Build);
            RegisterBattle();
            RegisterWear();
        }

        /// <summary>Scene "StartGame" and the prefabs a battle loads.</summary>
        static partial void RegisterBattle();

        /// <summary>The wear items PlayerController loads from Resources "Wear".</summary>
        static partial void RegisterWear();
    }
}
