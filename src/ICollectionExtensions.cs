/*
 * Extension helpers for linked lists, collections, dictionaries and sequences. They include
 * removal while iterating, bulk add, a hand-written stable sort used for shuffling, summing,
 * three- and four-way zips, and chained dictionary setters.
 */
using System.Collections.Generic;
using System;

public static class ICollectionExtensions
{
	/// <summary>
	/// Next is read before the node is yielded, so the caller may remove the current node without
	/// breaking the walk.
	/// </summary>
	public static IEnumerable<LinkedListNode<T>> RemovableEnumerate<T>(this LinkedList<T> collection)
	{
		LinkedListNode<T> node = collection.First;
		while (node != null)
		{
			LinkedListNode<T> next = node.Next;
			yield return node;
			node = next;
		}
	}

	/// <summary>
	/// Safe to remove during the loop because RemovableEnumerate has already captured the following
	/// node.
	/// </summary>
	public static void RemoveWhere<T>(this LinkedList<T> collection, System.Func<T,bool> selector)
	{
		foreach (var node in collection.RemovableEnumerate())
		{
			if (selector(node.Value))
			{
				collection.Remove(node);
			}
		}
	}

	public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
	{
		foreach(var item in items)
		{
			collection.Add(item);
		}
	}

	/// <summary>
	/// Gives each item a random int key and sorts by it. When no rng is passed, a new System.Random
	/// is made on each call.
	/// </summary>
	public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, System.Random rng = null)
	{
		if (rng == null)
		{
			rng = new System.Random();
		}

		return enumerable.AOTOrderBy(x => rng.Next());
	}
	

	// This is necessary because .OrderBy throws a null req exception when compiling on iPhone for some reason.
	public static IEnumerable<TSource> AOTOrderBy<TSource>(this IEnumerable<TSource> source, System.Func<TSource, int> keySelector)
	{
		// Insertion sort that runs eagerly, at O(n²). Each item goes before the first key strictly
		// greater than its own, so equal keys keep input order. Keys 3,1,3 give [3a], then [1,3a],
		// then [1,3a,3b].
		List<TSource> list = new List<TSource>();
		List<int> lkeys = new List<int>();
		foreach (TSource item in source)
		{
			int num = keySelector(item);
			bool added = false;
			for (int i = 0; i < lkeys.Count; i++)
			{
				if (num < lkeys[i])
				{
					lkeys.Insert(i, num);
					list.Insert(i, item);
					added = true;
					break;
				}
			}

			if (added == false)
			{
				lkeys.Add(num);
				list.Add(item);
			}
		}

		// The list is already fully sorted here; nothing is deferred to enumeration.
		return list;
	}

	public static int AOTSum<TSource>(this IEnumerable<TSource> source, System.Func<TSource, int> selector)
	{
		int total = 0;
		foreach (var item in source)
		{
			total += selector(item);
		}
		return total;
	}
	
	/// <summary>
	/// Pulls from the three sequences in lockstep and stops as soon as any one ends. Because
	/// &amp;&amp; short-circuits, later enumerators are not advanced once an earlier one is
	/// exhausted.
	/// </summary>
	public static IEnumerable<TResult> Zip<TFirst, TSecond, TThird, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, IEnumerable<TThird> third, 
		Func<TFirst, TSecond, TThird, TResult> resultSelector)
	{
		using (var enum1 = first.GetEnumerator())
		using (var enum2 = second.GetEnumerator())
		using (var enum3 = third.GetEnumerator())
		{
			while (enum1.MoveNext() && enum2.MoveNext() && enum3.MoveNext())
			{
				yield return resultSelector(enum1.Current, enum2.Current, enum3.Current);
			}
		}
	}

	/// <summary>
	/// Same lockstep as the three-way Zip, with a fourth sequence; the output is as long as the
	/// shortest input.
	/// </summary>
	public static IEnumerable<TResult> Zip<TFirst, TSecond, TThird, TFourth, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, 
		IEnumerable<TThird> third, IEnumerable<TFourth> fourth, 
		Func<TFirst, TSecond, TThird, TFourth, TResult> resultSelector)
	{
		using (var enum1 = first.GetEnumerator())
		using (var enum2 = second.GetEnumerator())
		using (var enum3 = third.GetEnumerator())
		using (var enum4 = fourth.GetEnumerator())
		{
			while (enum1.MoveNext() && enum2.MoveNext() && enum3.MoveNext() && enum4.MoveNext())
			{
				yield return resultSelector(enum1.Current, enum2.Current, enum3.Current, enum4.Current);
			}
		}
	}

	/// <summary>
	/// Sets the value with the indexer, so a duplicate key overwrites instead of throwing. Returns
	/// the dictionary so calls can be chained.
	/// </summary>
	public static IDictionary<TKey, TValue> AddInl <TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
	{
		dictionary[key] = value;
		return dictionary;
	}

	/// <summary>
	/// A null other is a no-op. Pairs are written with the indexer, so later duplicates win over
	/// existing keys.
	/// </summary>
	public static IDictionary<TKey, TValue> Add <TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> other)
	{
		if (other != null)
		{
			foreach (var pair in other)
			{
				dictionary[pair.Key] = pair.Value;
			}
		}

		return dictionary;
	}
}
