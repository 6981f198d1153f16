using System.Collections.Generic;

/// <summary>
/// A saved board: its filled cells, the tray's pieces and the bomb counter.
/// </summary>
[System.Serializable]
public class info
{
    public List<CellData> cells;
    public List<BlockData> blocks;
    public int count_block_down;

    [System.Serializable]
    public class CellData
    {
        public int x;
        public int y;
        public int id_color;
        public bool is_star;
        public bool is_boom;
        public int count;
    }

    [System.Serializable]
    public class BlockData
    {
        public float x;
        public float y;
        public float z;
        public int id;
        public int id_color;
        public int id_child_star;
    }
}
