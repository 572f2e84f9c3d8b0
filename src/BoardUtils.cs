using System.Collections.Generic;

/// <summary>
/// Board utils.
/// </summary>
public static class BoardUtils
{
	/// <summary>
	/// Takes column before row; the anti-diagonal holds cells where column plus row is 4 on a
	/// 5-wide board.
	/// </summary>
	public static bool OnDiagonal(int column, int row, bool nwToSe)
	{
		return nwToSe ? (column == row) : (column == (5 - row - 1));
	}

	/// <summary>
	/// Selects the row.
	/// </summary>
	/// <returns>Each element of the row.</returns>
	/// <param name="row">The row.</param>
	/// <param name="selector">Selector.</param>
	/// <param name="start">Inclusive starting point.</param>
	/// <param name="end">Exclusive ending point.</param>
	public static IEnumerable<TResult> SelectRow<TResult>(int row, System.Func<int, int, TResult> selector, int start = 0, int end = 5)
	{
		// Selectors receive (column, row), in that order.
		for (int column = start; column < end; ++column)
		{
			yield return selector(column, row);
		}
	}
	
	/// <summary>
	/// Selects the column.
	/// </summary>
	/// <returns>Each element of the column.</returns>
	/// <param name="column">The column.</param>
	/// <param name="selector">Selector.</param>
	/// <param name="start">Inclusive starting point.</param>
	/// <param name="end">Exclusive ending point.</param>
	public static IEnumerable<TResult> SelectColumn<TResult>(int column, System.Func<int, int, TResult> selector, int start = 0, int end = 5)
	{
		for (int row = start; row < end; ++row)
		{
			yield return selector(column, row);
		}
	}

	public static IEnumerable<TResult> SelectDiagonal<TResult>(bool nwToSe, System.Func<int, int, TResult> selector, int start = 0, int end = 5)
	{
		for (int i = start; i < end; ++i)
		{
			// The anti-diagonal runs from (0,4) to (4,0) as (column, row).
			yield return nwToSe ? selector(i, i) : selector(i, 4 - i);
		}
	}
}
