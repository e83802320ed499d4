// Part of the Unity engine stand-in: keyboard and touch input. There is no device: the player
// queues key presses and touch frames, and each frame takes the next ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Queue<KeyCode> keyQueue = new Queue<KeyCode>();
        static readonly Queue<Touch[]> touchQueue = new Queue<Touch[]>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];

        /// <summary>The player's feed: the key goes down during the next frame (GetKeyDown true for that frame).</summary>
        public static void PressKey(KeyCode key) { keyQueue.Enqueue(key); }

        /// <summary>The player's feed: the touches of one coming frame; each call is a frame.</summary>
        public static void QueueTouchFrame(params Touch[] touches) { touchQueue.Enqueue(touches); }

        internal static void Reset()
        {
            keyQueue.Clear(); touchQueue.Clear(); down.Clear(); current = new Touch[0];
        }

        internal static void BeginFrame()
        {
            if (keyQueue.Count > 0) down.Add(keyQueue.Dequeue());
            current = touchQueue.Count > 0 ? touchQueue.Dequeue() : new Touch[0];
        }

        internal static void EndFrame() { down.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
    }
}
