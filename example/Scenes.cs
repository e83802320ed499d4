// Part of the player: the scenes and prefabs it builds, registered with the engine.
namespace Example
{
    static partial class Scenes
    {
        public static void Register()
        {
        }
    }
}
