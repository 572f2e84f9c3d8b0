/*
 * Scrolls a row of objects sideways by moving this transform in response to SwipeList touch, move
 * and release events. On release it eases to the slot index that the release chose. Subclasses
 * register item x positions with AddToSwipeList and call InitializeSwipeList, which records the
 * origin only once. CurrentOffset is kept equal to origin x minus current x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwipableObjectCollection : MonoBehaviour
{
	public delegate void CardSwitchedDelegate(DeckConfigVO oldDeck, DeckConfigVO newDeck);

	public CardSwitchedDelegate Switched { get; set; }

	public float DistanceBetweenCards = 10f;
	public float SwitchTime = 0.3f;
	public AnimationCurve SwitchEase;

	private bool _initialized = false;

	protected SwipeList _swipeList = new SwipeList();
	protected List<GameObject> _objects = new List<GameObject>();
	private int _currentIndex;
	private Vector3 _origin;
	private bool _screenHasFocus;

	// Use this for initialization
	void Start()
	{
		_swipeList.CurrentOffset = 0;
		_swipeList.Touched += OnTouched;
		_swipeList.Moved += OnMoved;
		_swipeList.Released += OnReleased;
	}

	protected void InitializeSwipeList()
	{
		if (!_initialized)
		{		
			_initialized = true;
			_origin = transform.position;
			_swipeList.CurrentOffset = 0;
		}
		_screenHasFocus = true;
	}

	protected void AddToSwipeList(Transform obj)
	{
		_swipeList.Offsets.Add(obj.transform.position.x);		
	}
	
	protected virtual void OnTouched(object sender, SwipeList.TouchedEventArgs e)
	{
		// Stopping by name works because MoveTowardsItem is started by the same string, so a new
		// touch halts any settle animation.
		StopCoroutine("MoveTowardsItem");
	}
	
	protected virtual void OnMoved(object sender, SwipeList.MovedEventArgs e)
	{
		transform.position -= new Vector3(e.Delta, 0f, 0f);
	}
	
	protected virtual void OnReleased(object sender, SwipeList.ReleasedEventArgs e)
	{
		_currentIndex = e.NewIndex;
		StartCoroutine("MoveTowardsItem", Mathf.Abs(e.Velocity));
	}

	protected IEnumerator MoveTowardsItem(float velocity)
	{
		Vector3 startPosition = this.transform.position;
		Vector3 endPosition = new Vector3(GetXForIndex(_currentIndex), _origin.y, _origin.z);

		if (startPosition == endPosition)
			yield break;
		
		float seconds = 0;
		float totalTime = SwitchTime;
		// A nonzero release speed sets the duration from the distance: 5 units at velocity 20
		// gives 0.25 seconds. A velocity of zero falls back to SwitchTime.
		if (velocity != 0)
		{
			totalTime = Vector3.Distance(startPosition, endPosition) / velocity;
		}
		while (seconds < totalTime)
		{
			float t = SwitchEase.Evaluate(seconds / totalTime);
			Vector3 newPosition = Vector3.Lerp(startPosition, endPosition, t);
			_swipeList.CurrentOffset = _origin.x - newPosition.x;
			transform.position = newPosition;
			yield return 0;
			seconds += Time.deltaTime;
		}
		// Snapping to t = 1 lands exactly on the slot even if the last frame stopped short of it.
		transform.position = Vector3.Lerp(startPosition, endPosition, 1);
		_swipeList.CurrentOffset = _origin.x - transform.position.x;
	}

	protected float GetXForIndex(int index)
	{
		// Slots step left from the origin: with origin x 0, spacing 10 and index 2 this gives x
		// -20, so CurrentOffset becomes 20.
		return _origin.x - index * DistanceBetweenCards;		
	}
	
	protected bool CanInteract()
	{
		return _screenHasFocus && !_swipeList.Locked;
	}
}
