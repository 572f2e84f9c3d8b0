using System;
using UnityEngine;

/// <summary>
/// Snapshot of a transform's position, rotation and scale, in world or local space. Scale is
/// always the local scale, so a snapshot applied back gives the same transform.
/// </summary>
[Serializable]
public class TransformSet
{
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 scale = Vector3.one;

	public TransformSet()
	{
	}

	public TransformSet(Transform transform, bool local = false)
	{
		position = local ? transform.localPosition : transform.position;
		rotation = local ? transform.localRotation : transform.rotation;
		scale = transform.localScale;
	}

	public TransformSet(TransformSet other)
	{
		position = other.position;
		rotation = other.rotation;
		scale = other.scale;
	}

	public void ApplyTo(Transform transform, bool local = false)
	{
		if (local)
		{
			transform.localPosition = position;
			transform.localRotation = rotation;
		}
		else
		{
			transform.position = position;
			transform.rotation = rotation;
		}
		transform.localScale = scale;
	}

	public static TransformSet Lerp(TransformSet from, TransformSet to, float t)
	{
		TransformSet result = new TransformSet();
		result.position = Vector3.Lerp(from.position, to.position, t);
		result.rotation = Quaternion.Slerp(from.rotation, to.rotation, t);
		result.scale = Vector3.Lerp(from.scale, to.scale, t);
		return result;
	}
}
