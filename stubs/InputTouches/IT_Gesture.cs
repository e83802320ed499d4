// Stands in for Input.Touches' IT_Gesture: a MonoBehaviour that reads the engine's touches
// (Input.touchCount / Input.GetTouch) each frame and raises the package's static gesture events
// with its Tap, DragInfo and SwipeInfo. A finger that moves more than 10 pixels from where it
// touched down drags (and swipes if it lifts within 0.5 s, 100 pixels or more away); one held still
// for 1 s long-taps; one lifted within 0.3 s taps. When the last finger lifts, one tap is a short
// tap (a double tap too if it follows the last within 0.3 s, 10 pixels), several a multi-tap.
// Times are unscaled seconds, distances screen pixels.
using System.Collections.Generic;
using UnityEngine;

public class Tap
{
    public Tap(Vector2[] positions) { this.positions = positions; }

    /// <summary>Where each finger of the tap touched.</summary>
    public Vector2[] positions;
}

public class DragInfo
{
    public DragInfo(Vector2 pos) { this.pos = pos; }

    /// <summary>Where the finger is now.</summary>
    public Vector2 pos;
}

public class SwipeInfo
{
}

public class IT_Gesture : MonoBehaviour
{
    public delegate void PositionHandler(Vector2 pos);
    public delegate void TapHandler(Tap tap);
    public delegate void DragHandler(DragInfo dragInfo);
    public delegate void SwipeHandler(SwipeInfo swipeInfo);

    public static event PositionHandler onShortTapE;
    public static event PositionHandler onDoubleTapE;
    public static event TapHandler onMultiTapE;
    public static event TapHandler onLongTapE;
    public static event DragHandler onDraggingStartE;
    public static event DragHandler onDraggingE;
    public static event DragHandler onDraggingEndE;
    public static event SwipeHandler onSwipeE;

    class Finger
    {
        public Vector2 start, last;
        public float startTime;
        public bool dragging, longTapped;
    }

    readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
    readonly List<Vector2> taps = new List<Vector2>();
    float clock;
    float lastTapTime = float.NegativeInfinity;
    Vector2 lastTapPos;

    void Update()
    {
        clock += Time.unscaledDeltaTime;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Vector2 pos = touch.position;
            if (touch.phase == TouchPhase.Began)
                fingers[touch.fingerId] = new Finger { start = pos, last = pos, startTime = clock };
            Finger f = fingers[touch.fingerId];

            if (!f.dragging && (pos - f.start).magnitude > 10f)
            {
                f.dragging = true;
                if (onDraggingStartE != null) onDraggingStartE(new DragInfo(pos));
            }
            else if (f.dragging && (pos.x != f.last.x || pos.y != f.last.y) && onDraggingE != null)
                onDraggingE(new DragInfo(pos));
            f.last = pos;

            float held = clock - f.startTime;
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                fingers.Remove(touch.fingerId);
                if (f.dragging)
                {
                    if (onDraggingEndE != null) onDraggingEndE(new DragInfo(pos));
                    if (held <= 0.5f && (pos - f.start).magnitude >= 100f && onSwipeE != null) onSwipeE(new SwipeInfo());
                }
                else if (!f.longTapped && held <= 0.3f)
                    taps.Add(pos);
                if (fingers.Count == 0)
                    Taps();
            }
            else if (!f.dragging && !f.longTapped && held >= 1f)
            {
                f.longTapped = true;
                if (onLongTapE != null) onLongTapE(new Tap(new[] { pos }));
            }
        }
    }

    /// <summary>All fingers are up: one tap is a short tap (and maybe a double tap), several a multi-tap.</summary>
    void Taps()
    {
        if (taps.Count == 1)
        {
            Vector2 pos = taps[0];
            if (onShortTapE != null) onShortTapE(pos);
            if (clock - lastTapTime <= 0.3f && (pos - lastTapPos).magnitude <= 10f)
            {
                lastTapTime = float.NegativeInfinity; // a third tap starts a new pair
                if (onDoubleTapE != null) onDoubleTapE(pos);
            }
            else
            {
                lastTapTime = clock;
                lastTapPos = pos;
            }
        }
        else if (taps.Count > 1 && onMultiTapE != null)
            onMultiTapE(new Tap(taps.ToArray()));
        taps.Clear();
    }
}
