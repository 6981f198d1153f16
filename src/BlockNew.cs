using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A piece in the tray. Its squares are child sprites at whole-unit local positions, the root standing
/// on square (0, 0). The player drags it onto the board, or taps it to turn it while rotation is on.
/// </summary>
public class BlockNew : MonoBehaviour
{
    public int id;
    public int id_color;
    public int id_child_star = -1;
    public Vector3 start_position;
    public bool is_boom;
    public bool is_enable_rotation;
    public GameObject boom_button;
    public List<BPoint> matrix;
    SpriteRenderer[] squares;
    bool is_drag;

    void Awake()
    {
        squares = GetComponentsInChildren<SpriteRenderer>(true);
    }

    /// <summary>
    /// Paints every square in that colour, at full strength.
    /// </summary>
    public void set_color(int id)
    {
        id_color = id;
        foreach (SpriteRenderer square in squares)
        {
            square.sprite = BlockLayer.instance.blockSprites[id];
        }

        set_color_enable_add(true);
    }

    /// <summary>
    /// Marks the square of that index as the star, or a random one when the index is below 0.
    /// </summary>
    public void set_star(int id)
    {
        id_child_star = id < 0 ? Random.Range(0, squares.Length) : id;
    }

    /// <summary>
    /// The squares' (column, row) offsets from the root under the root's current turn; rows go down.
    /// </summary>
    public void set_matrix()
    {
        matrix = new List<BPoint>();
        float angle = transform.localEulerAngles.z * Mathf.Deg2Rad;
        foreach (SpriteRenderer square in squares)
        {
            Vector3 p = square.transform.localPosition;
            matrix.Add(new BPoint(Mathf.RoundToInt(p.x * Mathf.Cos(angle) - p.y * Mathf.Sin(angle)),
                -Mathf.RoundToInt(p.x * Mathf.Sin(angle) + p.y * Mathf.Cos(angle))));
        }
    }

    public bool check_enable_add_in_matrix(int i, int j)
    {
        return check_unique_ability(i, j) != null;
    }

    /// <summary>
    /// The board squares that the piece covers with its root on (i, j), or null when one of them is
    /// outside the board or filled. A bomb may cover filled squares.
    /// </summary>
    public List<BPoint> check_unique_ability(int i, int j)
    {
        List<BPoint> points = new List<BPoint>();
        foreach (BPoint offset in matrix)
        {
            int x = i + offset.x;
            int y = j + offset.y;
            if (x < 0 || y < 0 || x >= Data.col_row || y >= Data.col_row ||
                (!is_boom && BlockLayer.instance.Block_CheckHasCell(x, y)))
            {
                return null;
            }

            points.Add(new BPoint(x, y));
        }

        return points;
    }

    /// <summary>
    /// Full colour when the piece fits somewhere, dimmed when not.
    /// </summary>
    public void set_color_enable_add(bool is_enable)
    {
        foreach (SpriteRenderer square in squares)
        {
            square.color = is_enable ? Color.white : new Color(1, 1, 1, 0.4f);
        }
    }

    public void set_boom_enable(bool is_enable)
    {
        boom_button.SetActive(is_enable);
    }

    /// <summary>
    /// The bomb button, while shown: offers the video that turns this piece into a bomb.
    /// </summary>
    public void ClickBoom()
    {
        if (boom_button.activeSelf)
        {
            BlockLayer.instance.SetBoomLayer(true);
        }
    }

    /// <summary>
    /// The piece becomes a bomb, in the last sprite, which deals never use.
    /// </summary>
    public void set_boom_really()
    {
        is_boom = true;
        set_boom_enable(false);
        foreach (SpriteRenderer square in squares)
        {
            square.sprite = BlockLayer.instance.blockSprites[BlockLayer.instance.blockSprites.Length - 1];
        }

        set_color_enable_add(true);
    }

    public void set_enable_rotation(bool is_enable)
    {
        is_enable_rotation = is_enable;
    }

    /// <summary>
    /// A press within 1 unit of the piece picks it up at board scale; held, its root follows the
    /// pointer and the shadows show where it would land; let go, it drops there, turns when tapped in
    /// rotation mode, or goes back to the tray.
    /// </summary>
    void Update()
    {
        BlockLayer layer = BlockLayer.instance;
        if (layer.isPause || layer.isOver || (!is_drag && !Input.GetMouseButtonDown(0)))
        {
            return;
        }

        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (!is_drag)
        {
            if (Vector2.Distance(pointer, start_position) >= 1)
            {
                return;
            }

            is_drag = true;
            transform.DOKill();
            transform.localScale = new Vector3(Data.size_cell, Data.size_cell, Data.size_cell);
        }

        transform.position = new Vector3(pointer.x, pointer.y, start_position.z);
        BPoint square = Data.PositionToMatrix(pointer);
        set_shadow(check_unique_ability(square.x, square.y));
        if (Input.GetMouseButtonUp(0))
        {
            is_drag = false;
            if (layer.listpointsShadow.Count > 0)
            {
                drop();
            }
            else if (is_enable_rotation && Vector2.Distance(pointer, start_position) < 1)
            {
                turn();
            }
            else
            {
                back();
            }
        }
    }

    /// <summary>
    /// Hides the shadows of the last spot, shows them on points (none when null), and previews the
    /// lines that a drop there would complete.
    /// </summary>
    void set_shadow(List<BPoint> points)
    {
        BlockLayer layer = BlockLayer.instance;
        foreach (BPoint p in layer.listpointsShadow)
        {
            layer.shadows[p.x, p.y].gameObject.SetActive(false);
            layer.cells[p.x, p.y].canChangeColor = layer.cells[p.x, p.y].gameObject.activeSelf;
        }

        layer.listpointsShadow = points ?? new List<BPoint>();
        foreach (BPoint p in layer.listpointsShadow)
        {
            layer.shadows[p.x, p.y].sprite = squares[0].sprite;
            layer.shadows[p.x, p.y].gameObject.SetActive(true);
            layer.cells[p.x, p.y].canChangeColor = true;
        }

        layer.CheckColor(id_color);
    }

    /// <summary>
    /// The squares under the shadows fill with the piece's colour (a bomb empties them instead), full
    /// lines clear, the piece goes back to the pool, the tray refills when empty, and the board is
    /// checked and saved.
    /// </summary>
    void drop()
    {
        BlockLayer layer = BlockLayer.instance;
        List<BPoint> points = layer.listpointsShadow;
        for (int k = 0; k < points.Count; k++)
        {
            Cell cell = layer.cells[points[k].x, points[k].y];
            if (!is_boom)
            {
                cell.set_active(id_color, k == id_child_star);
            }
            else if (cell.gameObject.activeSelf)
            {
                cell.Eat(cell.idCell, points[k].x, points[k].y);
            }
        }

        layer.SetListEffectEnableUnique(false);
        layer.CheckEat();
        layer.Block_Up(id_color);
        set_shadow(null);
        id_child_star = -1;
        layer.blocks.Remove(this);
        ObjectPool.instance.PoolObject(gameObject, 0);
        if (layer.blocks.Count == 0)
        {
            layer.SpawnBlocks();
        }

        if (Data.id_mode == 2)
        {
            layer.count_block_down++;
        }

        layer.CheckEnablePlay(false);
        layer.SaveMap();
    }

    /// <summary>
    /// Turns the piece a quarter, spending a rotation charge; the hint of its old turn goes.
    /// </summary>
    void turn()
    {
        BlockLayer layer = BlockLayer.instance;
        transform.localEulerAngles = new Vector3(0, 0, (transform.localEulerAngles.z + 90) % 360);
        back();
        set_matrix();
        layer.SetCountRotate(-1);
        layer.CallRotation(false);
        layer.SetListEffectEnableUnique(false);
        layer.CheckEnablePlay(false);
    }

    void back()
    {
        set_shadow(null);
        transform.DOMove(start_position, 0.2f);
        transform.DOScale(Data.scale_bottom, 0.2f);
    }
}
