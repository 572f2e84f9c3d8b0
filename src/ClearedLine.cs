/*
 * Holds the cards of one cleared line as two lists, one per direction, copied from the given
 * sequences so later changes to those sequences don't carry over; NumCards adds both counts.
 */
using System.Collections.Generic;

using UnityEngine;

public class ClearedLine {
    public List<GameObject> firstDirection = new List<GameObject>();
    public List<GameObject> secondDirection = new List<GameObject>();

    public ClearedLine(IEnumerable<GameObject> firstDirection, IEnumerable<GameObject> secondDirection) {
        this.firstDirection = new List<GameObject>(firstDirection);
        this.secondDirection = new List<GameObject>(secondDirection);
    }

    public int NumCards {
        get { return firstDirection.Count + secondDirection.Count; }
    }
}
