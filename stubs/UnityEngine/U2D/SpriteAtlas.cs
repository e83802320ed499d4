// Part of the Unity engine stand-in: UnityEngine.U2D.SpriteAtlas and SpriteAtlasManager (late
// binding of sprite atlases). There are no late-bound atlases here: nothing raises atlasRequested.
using System;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }

    public static class SpriteAtlasManager
    {
        /// <summary>Never raised here, so its handlers are not kept.</summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested { add { } remove { } }
    }
}
