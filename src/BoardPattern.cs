using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Board pattern. This one's not an enum (like PieceSet) because of
/// iOS export complaints. Otherwise those values would be handled
/// as an enum.
/// </summary>
public class BoardPattern : ScriptableObject
{
	/// <summary>
	/// Board dimensions.
	/// </summary>
	public static readonly int ROWS = 5;
	/// <summary>
	/// The values array is stored row by row with ROWS * COLUMNS entries; assets saved with another
	/// size break GetValue's indexing.
	/// </summary>
	public static readonly int COLUMNS = 5;

	/// <summary>
	/// The values.
	/// </summary>
	[SerializeField]
	private bool[] values = new bool[ROWS * COLUMNS];

	[SerializeField]
	private int defaultNumSpins;

	public bool[] Values
	{
		get { return values; }
		// The array is not resized or checked, so it must hold ROWS * COLUMNS entries.
		set { values = value; }
	}

	/// <summary>
	/// Default number of free spins for pattern.
	/// </summary>
	/// <value>The default number of free spins.</value>
	public int DefaultNumSpins
	{
		get { return defaultNumSpins; }
		set { defaultNumSpins = value; }
	}

	public bool GetValue(int row, int column)
	{
		return values[CoordToIndex(row, column)];
	}

	public void SetValue(int row, int column, bool value)
	{
		values[CoordToIndex(row, column)] = value;
	}

	public IEnumerable<bool> GetColumn(int column)
	{
		// The array is stored row by row, so index i is in column i % COLUMNS; for example, column
		// 2 is indices 2, 7, 12, 17 and 22.
		return Values.Where((_, i) => i % COLUMNS == column);
	}

	public IEnumerable<RowColumn> GetPatternCoords(RowColumn[][] cache = null)
	{
		// Yields in column order, top to bottom within each column.
		for (int c = 0; c < COLUMNS; c++)
		{
			for (int r = 0; r < ROWS; r++)
			{
				if (GetValue(r, c))
				{
					if (cache != null)
					{
						// The cache is indexed [column][row], the reverse of the argument order
						// used elsewhere.
						yield return cache[c][r];
					}
					else
					{
						yield return new RowColumn(r, c);
					}
				}
			}
		}
	}

	private int CoordToIndex(int row, int column)
	{
		// Row 2, column 3 gives index 13.
		return row * BoardPattern.COLUMNS + column;
	}

	private RowColumn IndexToCoord(int index)
	{
		return new RowColumn() { Row = index / COLUMNS, Column = index % COLUMNS };
	}
}
