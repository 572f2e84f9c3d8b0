/*
 * Raises Changed in LateUpdate when any tracked part of the transform (position, rotation or world
 * scale) differs from the last snapshot, then refreshes the snapshot.
 */
using UnityEngine;

public class TransformChangeTracker : MonoBehaviour 
{
	[SerializeField]
	bool _trackPosition;

	[SerializeField]
	bool _trackRotation;

	[SerializeField]
	bool _trackScale;
	
	Vector3 _lastPosition;
	Quaternion _lastRotation;
	Vector3 _lastScale;

	public event System.EventHandler Changed = delegate(object a, System.EventArgs b) { };

	void LateUpdate()
	{
		bool transformChanged = false;

		transformChanged |= _trackPosition && transform.position != _lastPosition;
		transformChanged |= _trackRotation && transform.rotation != _lastRotation;
		transformChanged |= _trackScale && transform.lossyScale != _lastScale;

		if (transformChanged)
		{
			Changed(this, System.EventArgs.Empty);
			// Snapshots start at default values, so a tracked position away from the origin
			// reports a change on the first LateUpdate; untracked parts are never stored.
			UpdateLastVariables();
		}
	}
	
	void UpdateLastVariables()
	{
		if( _trackPosition )
		{
			_lastPosition = transform.position;
		}
		
		if( _trackRotation )
		{
			_lastRotation = transform.rotation;
		}
		
		if( _trackScale )
		{
			_lastScale = transform.lossyScale;
		}
	}
}
