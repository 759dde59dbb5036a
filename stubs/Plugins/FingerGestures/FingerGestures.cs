// Stand-in for FingerGestures' static events: nothing polls input; the host and the tests raise taps and drags.
using UnityEngine;

public static class FingerGestures
{
	public enum SwipeDirection
	{
		Right,
		Left,
		Up,
		Down
	}

	public interface IFingerList
	{
		int Count { get; }
	}

	class FingerList : IFingerList
	{
		public int Count { get; set; }
	}

	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerLongPressEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerLongPressEventHandler OnFingerLongPress;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerSwipeEventHandler OnFingerSwipe;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;
	public static event PinchEventHandler OnPinchBegin;
	public static event PinchMoveEventHandler OnPinchMove;
	public static event PinchEventHandler OnPinchEnd;

	static readonly FingerList touches = new FingerList();

	// The fingers down now: 1 during a tap's press or a drag, 2 during a pinch, 0 when OnFingerUp / OnFingerTap are raised.
	public static IFingerList Touches
	{
		get { return touches; }
	}

	// Not FingerGestures API, the input side for the host and the tests. Each gesture spans frames as a real one does
	// (it runs the engine's loop between its phases), and each finger is first offered to GlobalTouchFilter where it
	// comes down, as FingerGestures does: a rejected finger raises nothing. They return whether the gesture took place.
	// A gesture starts with no finger down, even if a handler threw during the last one.

	// Finger down, one frame held, finger up, tap.
	public static bool Tap(Vector2 position)
	{
		touches.Count = 0;
		if (!Accepts(0, position))
		{
			return false;
		}
		float downTime = Down(0, position);
		Engine.RunFrames(1);
		Up(0, position, downTime);
		if (OnFingerTap != null)
		{
			OnFingerTap(0, position);
		}
		return true;
	}

	// Finger down at from; next frame drag begin; then one drag move a frame in equal steps to to; next frame drag end and up.
	public static bool Drag(Vector2 from, Vector2 to, int steps)
	{
		touches.Count = 0;
		if (!Accepts(0, from))
		{
			return false;
		}
		steps = Mathf.Max(1, steps);
		float downTime = Down(0, from);
		Engine.RunFrames(1);
		if (OnFingerDragBegin != null)
		{
			OnFingerDragBegin(0, from, from);
		}
		Vector2 last = from;
		for (int i = 1; i <= steps; i++)
		{
			Engine.RunFrames(1);
			Vector2 position = Vector2.Lerp(from, to, (float)i / steps);
			if (OnFingerDragMove != null)
			{
				OnFingerDragMove(0, position, position - last);
			}
			last = position;
		}
		Engine.RunFrames(1);
		if (OnFingerDragEnd != null)
		{
			OnFingerDragEnd(0, to);
		}
		Up(0, to, downTime);
		return true;
	}

	static bool Accepts(int fingerIndex, Vector2 position)
	{
		return GlobalTouchFilter == null || GlobalTouchFilter(fingerIndex, position);
	}

	static float Down(int fingerIndex, Vector2 position)
	{
		touches.Count++;
		if (OnFingerDown != null)
		{
			OnFingerDown(fingerIndex, position);
		}
		return Time.realtimeSinceStartup;
	}

	static void Up(int fingerIndex, Vector2 position, float downTime)
	{
		touches.Count--;
		if (OnFingerUp != null)
		{
			OnFingerUp(fingerIndex, position, Time.realtimeSinceStartup - downTime);
		}
	}
}
