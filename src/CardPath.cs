/*
 * Holds a card path's ordered nodes and its expandable backing object.
 */
using UnityEngine;

public class CardPath : MonoBehaviour
{
	public GameObject ExpandableBacking;

	public CardPathNode[] Nodes;
}
