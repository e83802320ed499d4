// Part of the player: its touch commands as the phone's touches. A point of the field (world x, z)
// becomes the screen point where the main camera shows it; Input.Touches' IT_Gesture, reading the
// engine's touches, raises the gestures.
using UnityEngine;

namespace Example
{
    static class Touches
    {
        static Vector2 ScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam == null) return new Vector2(world.x, world.z);
            Vector3 p = cam.WorldToScreenPoint(world);
            return new Vector2(p.x, p.y);
        }

        static Touch At(Vector2 position, TouchPhase phase, Vector2 delta)
        {
            return new Touch { fingerId = 0, position = position, phase = phase, deltaPosition = delta, tapCount = 1, deltaTime = Engine.FrameTime };
        }

        /// <summary>A short tap: down in one frame, up in the next.</summary>
        public static void Tap(Vector3 world)
        {
            Vector2 p = ScreenPoint(world);
            Input.QueueTouchFrame(At(p, TouchPhase.Began, Vector2.zero));
            Input.QueueTouchFrame(At(p, TouchPhase.Ended, Vector2.zero));
        }

        /// <summary>A drag from one point to another over a second; returns the frames it takes.</summary>
        public static int Drag(Vector3 from, Vector3 to)
        {
            const int steps = 60;
            Vector2 a = ScreenPoint(from), b = ScreenPoint(to), last = a;
            Input.QueueTouchFrame(At(a, TouchPhase.Began, Vector2.zero));
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = a + (b - a) * (i / (float)steps);
                Input.QueueTouchFrame(At(p, TouchPhase.Moved, p - last));
                last = p;
            }
            Input.QueueTouchFrame(At(b, TouchPhase.Ended, Vector2.zero));
            return steps + 2;
        }
    }
}
