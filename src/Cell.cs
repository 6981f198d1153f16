using DG.Tweening;
using UnityEngine;

/// <summary>
/// A square of the board. Active means filled, in the colour idCell.
/// </summary>
public class Cell : MonoBehaviour
{
    public int idCell;
    public bool is_star;
    public bool is_bomb;
    public BombController bombController;
    public bool canChangeColor;
    public bool CanEat;
    public float distance;

    public void set_active(int id_color, bool is_star)
    {
        idCell = id_color;
        this.is_star = is_star;
        GetComponent<SpriteRenderer>().sprite = BlockLayer.instance.blockSprites[id_color];
        gameObject.SetActive(true);
    }

    /// <summary>
    /// While a drop would complete this square's line, it shows the piece's colour, else its own.
    /// </summary>
    public void ChangeColor(int color_id, bool is_change)
    {
        GetComponent<SpriteRenderer>().sprite = BlockLayer.instance.blockSprites[is_change ? color_id : idCell];
    }

    /// <summary>
    /// Empties the square at once, then plays the clear on its effect in that colour, distance seconds
    /// late: it shrinks, then hides.
    /// </summary>
    public void Eat(int id_color, int i, int j)
    {
        if (is_star)
        {
            BlockLayer.instance.set_delta_rotate_load(1);
        }

        if (is_bomb)
        {
            BlockLayer.instance.RemoveBomb(bombController);
            bombController.gameObject.SetActive(false);
        }

        is_star = false;
        is_bomb = false;
        CanEat = false;
        canChangeColor = false;
        gameObject.SetActive(false);

        SpriteRenderer effect = BlockLayer.instance.effects[i, j];
        effect.sprite = BlockLayer.instance.blockSprites[id_color];
        effect.transform.DOKill();
        effect.transform.localScale = transform.localScale;
        effect.gameObject.SetActive(true);
        effect.transform.DOScale(0, 0.3f).SetDelay(distance).OnComplete(() => effect.gameObject.SetActive(false));
        distance = 0;
    }

    public void Lose()
    {
        GetComponent<SpriteRenderer>().sprite =
            is_star ? BlockLayer.instance.spriteStarOver : BlockLayer.instance.spriteOver[idCell];
    }

    public BombController set_boom(int count)
    {
        is_bomb = true;
        bombController.gameObject.SetActive(true);
        bombController.SetCount(count);
        return bombController;
    }
}
