/// <summary>
/// A square of the board: x the column from the left, y the row from the top.
/// </summary>
public class BPoint
{
    public int x;
    public int y;

    public BPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
