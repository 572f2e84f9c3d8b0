using System;
using System.Collections.Generic;

/// <summary>
/// Model of a horizontal list that is dragged by touch and snaps to its items. Offsets holds
/// each item's x (the first item at the list's origin); CurrentOffset is how far the list has
/// moved from its first item, so item i is centred at Offsets[i] - Offsets[0]. A drag moves
/// CurrentOffset and raises Moved; a release raises Released with the item to snap to: the
/// nearest, or the next one in the flick's direction after a quick flick.
/// </summary>
public class SwipeList
{
	public class TouchedEventArgs : EventArgs
	{
	}

	public class MovedEventArgs : EventArgs
	{
		public MovedEventArgs(float delta, int oldIndex, int newIndex)
		{
			Delta = delta;
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}

		/// <summary>
		/// Change of CurrentOffset; positive when the list moves towards later items.
		/// </summary>
		public float Delta { get; private set; }
		public int OldIndex { get; private set; }
		public int NewIndex { get; private set; }
	}

	public class ReleasedEventArgs : EventArgs
	{
		public ReleasedEventArgs(int newIndex, float velocity)
		{
			NewIndex = newIndex;
			Velocity = velocity;
		}

		public int NewIndex { get; private set; }

		/// <summary>
		/// Offset units per second of a flick; 0 for a plain release.
		/// </summary>
		public float Velocity { get; private set; }
	}

	/// <summary>
	/// Slowest release speed, in offset units per second, that counts as a flick.
	/// </summary>
	public const float FlickVelocity = 20f;

	/// <summary>
	/// A finger held still this long before release leaves no speed.
	/// </summary>
	private const float StillSeconds = 0.1f;

	private bool locked;
	private bool touching;
	private int touchIndex;
	private float lastX;
	private float lastTime;
	private float velocity;

	public SwipeList()
	{
		Offsets = new List<float>();
	}

	public event EventHandler<TouchedEventArgs> Touched;
	public event EventHandler<MovedEventArgs> Moved;
	public event EventHandler<ReleasedEventArgs> Released;

	public List<float> Offsets { get; private set; }

	/// <summary>
	/// Setting it moves the list without raising events.
	/// </summary>
	public float CurrentOffset { get; set; }

	/// <summary>
	/// A locked list ignores touches; locking also drops a touch in progress.
	/// </summary>
	public bool Locked
	{
		get { return locked; }
		set
		{
			locked = value;
			if (value)
			{
				touching = false;
			}
		}
	}

	/// <summary>
	/// The item nearest to CurrentOffset.
	/// </summary>
	public int CurrentIndex
	{
		get
		{
			int nearest = 0;
			for (int i = 1; i < Offsets.Count; i++)
			{
				if (Math.Abs(Offsets[i] - Offsets[0] - CurrentOffset) < Math.Abs(Offsets[nearest] - Offsets[0] - CurrentOffset))
				{
					nearest = i;
				}
			}
			return nearest;
		}
	}

	/// <summary>
	/// Finger down at pointer x (world units) at the given time (seconds).
	/// </summary>
	public void Touch(float x, float time)
	{
		if (locked)
		{
			return;
		}
		touching = true;
		touchIndex = CurrentIndex;
		lastX = x;
		lastTime = time;
		velocity = 0f;
		if (Touched != null)
		{
			Touched(this, new TouchedEventArgs());
		}
	}

	/// <summary>
	/// Finger at pointer x; moving the finger left moves the list towards later items.
	/// </summary>
	public void Drag(float x, float time)
	{
		if (!touching || x == lastX)
		{
			return;
		}
		float delta = lastX - x;
		if (time > lastTime)
		{
			velocity = delta / (time - lastTime);
		}
		int oldIndex = CurrentIndex;
		CurrentOffset += delta;
		lastX = x;
		lastTime = time;
		if (Moved != null)
		{
			Moved(this, new MovedEventArgs(delta, oldIndex, CurrentIndex));
		}
	}

	public void Release(float x, float time)
	{
		Drag(x, time);
		if (!touching)
		{
			return;
		}
		touching = false;
		if (time - lastTime > StillSeconds || Math.Abs(velocity) < FlickVelocity)
		{
			velocity = 0f;
		}
		int index = CurrentIndex;
		if (velocity != 0f && index == touchIndex)
		{
			index = Math.Max(0, Math.Min(Offsets.Count - 1, index + Math.Sign(velocity)));
		}
		if (Released != null)
		{
			Released(this, new ReleasedEventArgs(index, velocity));
		}
	}
}
