using UnityEngine;

/// <summary>
/// The game's settings for the run: the mode, the board's size and where its squares stand. The
/// board is 6 units wide, centred at (0, 0.9); square (i, j) is column i from the left and row j
/// from the top.
/// </summary>
public static class Data
{
    public static int id_mode;
    public static int col_row;
    public static int help_star;
    public static int help_step;
    public static int count_rotation;
    public static float scale_bottom = 0.4f;
    public static float size_cell;
    public static string link_rate = "market://details?id=com.example.blockpuzzle";

    /// <summary>
    /// Mode 3 plays on a 10 x 10 board, the others on 8 x 8.
    /// </summary>
    public static void Init()
    {
        col_row = id_mode == 3 ? 10 : 8;
        size_cell = 6f / col_row;
    }

    public static Vector3 MatrixToPosition(int i, int j, float z)
    {
        return new Vector3(-3 + size_cell * (i + 0.5f), 3.9f - size_cell * (j + 0.5f), z);
    }

    /// <summary>
    /// The square under a world point; it lies outside the board when the point does.
    /// </summary>
    public static BPoint PositionToMatrix(Vector3 position)
    {
        return new BPoint(Mathf.FloorToInt((position.x + 3) / size_cell), Mathf.FloorToInt((3.9f - position.y) / size_cell));
    }
}
