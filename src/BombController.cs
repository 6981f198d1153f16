using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The countdown on a bomb square.
/// </summary>
public class BombController : MonoBehaviour
{
    public int count;

    public void SetCount(int count)
    {
        this.count = count;
        GetComponent<Text>().text = count.ToString();
    }
}
