// Stands in for Input.Touches' IT_Gesture: a MonoBehaviour that reads the engine's touches
// (Input.touchCount / Input.GetTouch) each frame and raises the package's static gesture events
// (taps, double and multi taps, long taps, drags, swipes) with its Tap, DragInfo and SwipeInfo.
// Times are counted in unscaled time, distances in screen pixels.
using System.Collections.Generic;
using UnityEngine;

public class Tap
{
    public Tap(Vector2[] positions)
    {
        this.positions = positions;
        Vector2 sum = Vector2.zero;
        foreach (Vector2 p in positions)
            sum += p;
        pos = positions.Length > 0 ? sum / positions.Length : Vector2.zero;
    }

    /// <summary>Where each finger of the tap touched.</summary>
    public Vector2[] positions;

    /// <summary>The middle of the tap's fingers.</summary>
    public Vector2 pos;
}

public class DragInfo
{
    public DragInfo(Vector2 pos, Vector2 delta)
    {
        this.pos = pos;
        this.delta = delta;
    }

    /// <summary>Where the finger is now.</summary>
    public Vector2 pos;

    /// <summary>How far it moved since the last drag event.</summary>
    public Vector2 delta;
}

public class SwipeInfo
{
    public SwipeInfo(Vector2 startPoint, Vector2 endPoint, float duration)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.duration = duration;
        direction = (endPoint - startPoint).normalized;
    }

    public Vector2 startPoint;
    public Vector2 endPoint;

    /// <summary>Unit vector from start to end.</summary>
    public Vector2 direction;

    /// <summary>Seconds from touch down to lift.</summary>
    public float duration;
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

    private const float TapMaxTime = 0.3f;
    private const float TapMaxMove = 10f;
    private const float DoubleTapInterval = 0.3f;
    private const float LongTapTime = 1f;
    private const float SwipeMaxTime = 0.5f;
    private const float SwipeMinDistance = 100f;

    private class Finger
    {
        public Vector2 start;
        public Vector2 last;
        public float startTime;
        public bool dragging;
        public bool longTapped;
    }

    private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    // The fingers that touched down together (from the first down to the last up).
    private int groupSize;
    private readonly List<Vector2> groupTaps = new List<Vector2>();
    private bool groupSpoiled;

    // Unscaled seconds since this component started counting.
    private float clock;
    private bool hasLastTap;
    private float lastTapTime;
    private Vector2 lastTapPos;

    private void Update()
    {
        clock += Time.unscaledDeltaTime;

        HashSet<int> seen = new HashSet<int>();
        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.GetTouch(i);
            seen.Add(touch.fingerId);

            Finger finger;
            if (fingers.TryGetValue(touch.fingerId, out finger) && touch.phase == TouchPhase.Began)
            {
                // The finger id is reused by a new touch: the old one ended unseen.
                EndFinger(touch.fingerId, finger, finger.last, true);
                finger = null;
            }
            if (finger == null)
            {
                finger = new Finger { start = touch.position, last = touch.position, startTime = clock };
                fingers.Add(touch.fingerId, finger);
                groupSize++;
            }

            MoveFinger(finger, touch.position);

            if (touch.phase == TouchPhase.Ended)
                EndFinger(touch.fingerId, finger, touch.position, false);
            else if (touch.phase == TouchPhase.Canceled)
                EndFinger(touch.fingerId, finger, touch.position, true);
            else if (!finger.dragging && !finger.longTapped && clock - finger.startTime >= LongTapTime)
            {
                finger.longTapped = true;
                if (onLongTapE != null)
                    onLongTapE(new Tap(new[] { touch.position }));
            }
        }

        // Touches that vanished without ending are cancelled.
        foreach (KeyValuePair<int, Finger> entry in new List<KeyValuePair<int, Finger>>(fingers))
        {
            if (!seen.Contains(entry.Key))
                EndFinger(entry.Key, entry.Value, entry.Value.last, true);
        }
    }

    private void OnDisable()
    {
        fingers.Clear();
        ResetGroup();
        hasLastTap = false;
    }

    private void MoveFinger(Finger finger, Vector2 pos)
    {
        if (!finger.dragging)
        {
            if ((pos - finger.start).magnitude > TapMaxMove)
            {
                finger.dragging = true;
                Vector2 delta = pos - finger.last;
                finger.last = pos;
                if (onDraggingStartE != null)
                    onDraggingStartE(new DragInfo(pos, delta));
            }
            else
                finger.last = pos;
        }
        else if (pos != finger.last)
        {
            Vector2 delta = pos - finger.last;
            finger.last = pos;
            if (onDraggingE != null)
                onDraggingE(new DragInfo(pos, delta));
        }
    }

    private void EndFinger(int fingerId, Finger finger, Vector2 pos, bool cancelled)
    {
        fingers.Remove(fingerId);
        float duration = clock - finger.startTime;

        if (finger.dragging)
        {
            groupSpoiled = true;
            if (onDraggingEndE != null)
                onDraggingEndE(new DragInfo(pos, pos - finger.last));
            if (!cancelled && duration <= SwipeMaxTime && (pos - finger.start).magnitude > SwipeMinDistance)
            {
                if (onSwipeE != null)
                    onSwipeE(new SwipeInfo(finger.start, pos, duration));
            }
        }
        else if (!cancelled && !finger.longTapped && duration <= TapMaxTime)
            groupTaps.Add(pos);
        else
            groupSpoiled = true;

        if (fingers.Count == 0)
            FinishGroup();
    }

    /// <summary>All fingers are up: one tapping finger is a short tap, several a multi-tap.</summary>
    private void FinishGroup()
    {
        if (!groupSpoiled && groupTaps.Count == groupSize)
        {
            if (groupSize == 1)
                ShortTap(groupTaps[0]);
            else if (groupSize > 1 && onMultiTapE != null)
                onMultiTapE(new Tap(groupTaps.ToArray()));
        }
        ResetGroup();
    }

    private void ShortTap(Vector2 pos)
    {
        if (onShortTapE != null)
            onShortTapE(pos);

        if (hasLastTap && clock - lastTapTime <= DoubleTapInterval && (pos - lastTapPos).magnitude <= TapMaxMove)
        {
            // A third tap starts a new pair.
            hasLastTap = false;
            if (onDoubleTapE != null)
                onDoubleTapE(pos);
        }
        else
        {
            hasLastTap = true;
            lastTapTime = clock;
            lastTapPos = pos;
        }
    }

    private void ResetGroup()
    {
        groupSize = 0;
        groupTaps.Clear();
        groupSpoiled = false;
    }
}
