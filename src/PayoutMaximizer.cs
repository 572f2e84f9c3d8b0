using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class to calculate the max payout locally rather than needing to wait for the server.
/// </summary>
public static class PayoutMaximizer
{
	/// <summary>
	/// Calculates the amount won of a given game state.
	/// </summary>
	/// <param name="cardStates">
	/// The card states forming the board.
	/// </param>
	/// <param name="payouts">
	/// The payout table.
	/// </param>
	/// <returns>
	/// The amounts won from the match order by first.
	/// </returns>
	public static Result Maximize(CardState[][] cardStates, PayoutTable payouts)
	{
		BoardState state = BoardState.FromCardStates(cardStates);

		// Index is column * 5 + row, the same layout cachedSelect uses, so cell (row 2, column 3)
		// sits at 17.
		RowColumn[] coordinatesCache = new RowColumn[25];
		for (int c = 0; c < 5; c++)
		{
			for (int r = 0; r < 5; r++)
			{
				coordinatesCache[(c * 5) + r] = new RowColumn(r, c);
			}
		}

		// Only cells still clearable on the incoming board start the search; cards already used
		// are left out.
		RowColumn[] clearables = coordinatesCache.Where(x => state.GetStateAt(x) == BoardState.State.Clearable).ToArray();

		return MaximizeSet(clearables, state, payouts, coordinatesCache);
	}


	private static Result MaximizeSet(IEnumerable<RowColumn> coordinates, BoardState state, PayoutTable payouts, RowColumn[] coordinatesCache)
	{
		Result resultObject = new Result
			{
				MatchOrder = new List<RowColumn>()
			};
		List<RowColumn> clearables = coordinates.ToList();
		while (clearables.Count > 0)
		{
			int maxPayout = 0;
			RowColumn maxUsed = null;
			List<RowColumn> maxOfSubsets = null;

			// Only the candidates tied for the most completable lines are tried, so a cell that
			// could finish two lines beats one that finishes none.
			foreach (var x in clearables
				.Select(coordinate => new KeyValuePair<RowColumn, ICollection<IEnumerable<RowColumn>>>(coordinate, AllLineCoordinates(coordinate, state, coordinatesCache)))
				.GroupBy(x => x.Value.Count)
				.OrderByDescending(x => x.Key)
				.First())
			{
				// A clear that finishes no line earns only the flat match amount.
				int payout = payouts.MatchAmount;
				// If this could possibly cause lines to be used
				Result subsetResult = null;
				if (x.Value.Count > 0)
				{
					// Calculate the payout of just clearing the lines
					payout = payouts.GetLineClearAmount(x.Value.Count);

					// Set to unclearable to determine if making this card clearable nets more points
					state.SetStateAt(x.Key, BoardState.State.Unclearable);
					// The candidate is marked unclearable while its line partners are searched, so
					// any line through it is excluded from the nested search and not counted
					// twice.
					subsetResult = MaximizeSet(x.Value.SelectMany(x2 => x2).Distinct(), state, payouts, coordinatesCache);
					payout += subsetResult.Payout;

					// Reset after determining possible lines
					state.SetStateAt(x.Key, BoardState.State.Clearable);
				}

				// Using >= lets a later tie replace an earlier candidate, and a zero payout still
				// picks a cell, so the loop always makes progress.
				if (payout >= maxPayout)
				{
					maxPayout = payout;
					maxUsed = x.Key;
					maxOfSubsets = subsetResult != null ? subsetResult.MatchOrder : null;
				}
			}

			// The cards that fill the chosen lines are cleared before the chosen card itself,
			// matching the order the payout was worked out for.
			if (maxOfSubsets != null)
			{
				foreach (var x in maxOfSubsets)
				{
					clearables.Remove(x);
					state.SetStateAt(x, BoardState.State.Cleared);
					resultObject.MatchOrder.Add(x);
				}
			}
			clearables.Remove(maxUsed);
			state.SetStateAt(maxUsed, BoardState.State.Cleared);
			resultObject.MatchOrder.Add(maxUsed);

			// Each pass clears at least the chosen card, so the clearables list shrinks and the
			// loop ends.
			resultObject.Payout += maxPayout;
		}

		// Reset/undo changes
		foreach (var x in resultObject.MatchOrder)
		{
			// Every card this call cleared is set back to clearable, so the caller's board is
			// unchanged after a nested search.
			state.SetStateAt(x, BoardState.State.Clearable);
		}
		return resultObject;
	}


	private static ICollection<IEnumerable<RowColumn>> AllLineCoordinates(RowColumn rc, BoardState state, RowColumn[] coordinatesCache)
	{
		// Same column-major layout as coordinatesCache, so the cached instances are reused and
		// compared by reference below.
		Func<int, int, RowColumn> cachedSelect = (c, r) => coordinatesCache[(c * 5) + r];

		RowColumn[][] potentialLines = new RowColumn[][]
			{
				BoardUtils.SelectRow(rc.Row, cachedSelect, 0, 5).ToArray(),
				BoardUtils.SelectColumn(rc.Column, cachedSelect, 0, 5).ToArray(),
				BoardUtils.OnDiagonal(rc.Column, rc.Row, true) ? BoardUtils.SelectDiagonal(true, cachedSelect, 0, 5).ToArray() : new RowColumn[0],
				BoardUtils.OnDiagonal(rc.Column, rc.Row, false) ? BoardUtils.SelectDiagonal(false, cachedSelect, 0, 5).ToArray() : new RowColumn[0],
			};

		List<IEnumerable<RowColumn>> lines = new List<IEnumerable<RowColumn>>();
		foreach (RowColumn[] potentialLine in potentialLines)
		{
			// Make sure the potential line exists
			// Also make sure the potential line doesn't contain a used card
			if (potentialLine.Length > 0 && potentialLine.All(x => state.GetStateAt(x) != BoardState.State.Unclearable))
			{
				// The query is lazy, so it reads the board state at the time it is enumerated, not
				// when the line is collected.
				lines.Add(potentialLine.Where(x => x != rc && state.GetStateAt(x) == BoardState.State.Clearable));
			}
		}

		return lines;
	}


	/// <summary>
	/// Class to represent the overall state of a board.
	/// </summary>
	public class BoardState
	{
		/// <summary>
		/// Represents the state of a card.
		/// </summary>
		public enum State
		{
			Cleared,
			Clearable,
			Unclearable
		}


		/// <summary>
		/// Gets the column based state of each card.
		/// </summary>
		public State[][] States { get; private set; }


		/// <summary>
		/// Creates a new BoardState given the current card states.
		/// </summary>
		/// <param name="cardStates">
		/// The current card states.
		/// </param>
		/// <returns>
		/// A BoardState object representing the card states.
		/// </returns>
		public static BoardState FromCardStates(CardState[][] cardStates)
		{
			State[][] newStates = new State[cardStates.Length][];
			for (int i = 0; i < newStates.Length; i++)
			{
				newStates[i] = new State[cardStates[i].Length];
				for (int j = 0; j < newStates[i].Length; j++)
				{
					// Card states are read as columns of rows, matching GetStateAt's [Column][Row]
					// indexing.
					newStates[i][j] = cardStates[i][j].Used ? State.Cleared : State.Clearable;
				}
			}

			return new BoardState()
				{
					States = newStates
				};
		}


		/// <summary>
		/// Returns the state at the given row/column.
		/// </summary>
		/// <param name="rc">
		/// The row/column in question.
		/// </param>
		/// <returns>
		/// The state at the provided row/column.
		/// </returns>
		public State GetStateAt(RowColumn rc)
		{
			return States[rc.Column][rc.Row];
		}


		/// <summary>
		/// Sets the state at a given row/column
		/// </summary>
		/// <param name="rc">
		/// The row/column in question.
		/// </param>
		/// <param name="newState">
		/// The new state of that row/column.
		/// </param>
		public void SetStateAt(RowColumn rc, State newState)
		{
			States[rc.Column][rc.Row] = newState;
		}
	}


	/// <summary>
	/// Class to represent the result of maximizing the payout of a game.
	/// </summary>
	public class Result
	{
		/// <summary>
		/// Gets/Sets the payout of a game state.
		/// </summary>
		public int Payout { get; set; }


		/// <summary>
		/// Gets/Sets the order in which matches have to be made to get the maximum payout.
		/// </summary>
		public List<RowColumn> MatchOrder { get; set; }
	}
}
