/// <summary>
/// A board cell. Two coordinates are equal when they name the same cell, so they work as
/// dictionary keys and with Distinct whether or not they come from a shared cache.
/// </summary>
public class RowColumn
{
    public RowColumn()
    {
    }

    public RowColumn(int row, int column)
    {
        Row = row;
        Column = column;
    }

    public int Row { get; set; }
    public int Column { get; set; }

    public override bool Equals(object obj)
    {
        RowColumn other = obj as RowColumn;
        return other != null && other.Row == Row && other.Column == Column;
    }

    public override int GetHashCode()
    {
        return Row * 31 + Column;
    }
}
