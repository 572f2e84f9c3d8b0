using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instantiation, transform and collider helpers, mostly used as extension methods.
/// </summary>
public static class GameObjectUtils
{
	/// <summary>
	/// Clones a GameObject or a component's GameObject and returns the clone of the same kind.
	/// Under a parent the clone keeps the prefab's local position, rotation and scale; without one
	/// it stays at the root where Instantiate put it.
	/// </summary>
	public static T InstantiateChild<T>(this T prefab, GameObject parent = null) where T : UnityEngine.Object
	{
		T instance = UnityEngine.Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform source = TransformOf(prefab);
			Transform clone = TransformOf(instance);
			clone.parent = parent.transform;
			clone.localPosition = source.localPosition;
			clone.localRotation = source.localRotation;
			clone.localScale = source.localScale;
		}
		return instance;
	}

	/// <summary>
	/// Clones the prefab under the sibling's parent, or at the root when the sibling has none.
	/// </summary>
	public static T InstantiateSibling<T>(this T prefab, GameObject sibling) where T : UnityEngine.Object
	{
		Transform parent = sibling.transform.parent;
		return InstantiateChild(prefab, parent != null ? parent.gameObject : null);
	}

	/// <summary>
	/// Creates an empty object with the given components, placed at its parent's origin.
	/// </summary>
	public static GameObject InstantiateNew(string name, GameObject parent, params Type[] components)
	{
		GameObject obj = new GameObject(name, components);
		if (parent != null)
		{
			obj.transform.parent = parent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
		return obj;
	}

	/// <summary>
	/// Enables or disables every 2D collider on the object and its children, inactive ones too.
	/// </summary>
	public static void SetCollidersEnabled(GameObject obj, bool enabled)
	{
		foreach (Collider2D collider in obj.GetComponentsInChildren<Collider2D>(true))
		{
			collider.enabled = enabled;
		}
	}

	/// <summary>
	/// The component T of each object that has one, in order; objects without it are skipped.
	/// </summary>
	public static IEnumerable<T> ComponentsIn<T>(this IEnumerable<GameObject> objects) where T : Component
	{
		List<T> components = new List<T>();
		foreach (GameObject obj in objects)
		{
			T component = obj != null ? obj.GetComponent<T>() : null;
			if (component != null)
			{
				components.Add(component);
			}
		}
		return components;
	}

	public static void SetX(this Transform transform, float x, bool local = false)
	{
		Vector3 p = local ? transform.localPosition : transform.position;
		p.x = x;
		SetPosition(transform, p, local);
	}

	public static void SetY(this Transform transform, float y, bool local = false)
	{
		Vector3 p = local ? transform.localPosition : transform.position;
		p.y = y;
		SetPosition(transform, p, local);
	}

	public static void SetZ(this Transform transform, float z, bool local = false)
	{
		Vector3 p = local ? transform.localPosition : transform.position;
		p.z = z;
		SetPosition(transform, p, local);
	}

	/// <summary>
	/// Sets the local x scale only.
	/// </summary>
	public static void ScaleX(this Transform transform, float x)
	{
		Vector3 s = transform.localScale;
		s.x = x;
		transform.localScale = s;
	}

	private static void SetPosition(Transform transform, Vector3 p, bool local)
	{
		if (local)
		{
			transform.localPosition = p;
		}
		else
		{
			transform.position = p;
		}
	}

	private static Transform TransformOf(UnityEngine.Object obj)
	{
		GameObject go = obj as GameObject;
		return go != null ? go.transform : ((Component)obj).transform;
	}
}
