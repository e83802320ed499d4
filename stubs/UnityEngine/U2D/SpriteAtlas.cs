// Part of the Unity engine stand-in: UnityEngine.U2D.SpriteAtlas and SpriteAtlasManager (late
// binding of sprite atlases).
using System;

namespace UnityEngine.U2D
{
    /// <summary>A sprite atlas asset; none are made here (no bundle entry converts to one).</summary>
    public class SpriteAtlas : Object
    {
    }

    public static class SpriteAtlasManager
    {
        private static Action<string, Action<SpriteAtlas>> listeners;

        /// <summary>Raised by Unity when a sprite needs an atlas that is not loaded. Nothing raises it
        /// in this stand-in: there are no late-bound atlases here. Listeners are only kept.</summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested
        {
            add { listeners += value; }
            remove { listeners -= value; }
        }
    }
}
