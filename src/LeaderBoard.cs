using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboard: the player's name and the mode's best score. With no name stored yet it asks for
/// one first.
/// </summary>
public class LeaderBoard : MonoBehaviour
{
    public interface ILeaderBoardListener
    {
        void LeaderBoard_Rename();
    }

    public Text txt_name;
    public Text txt_best;
    ILeaderBoardListener listener;

    public void addLeaderBoardListener(ILeaderBoardListener listener)
    {
        this.listener = listener;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        txt_name.text = PlayerPrefs.GetString("Name");
        txt_best.text = PlayerPrefs.GetInt("BEST" + Data.id_mode).ToString();
        BlockLayer.instance.isFirst = txt_name.text == "";
        if (BlockLayer.instance.isFirst)
        {
            listener.LeaderBoard_Rename();
        }
    }

    public void ClickRename()
    {
        listener.LeaderBoard_Rename();
    }

    public void ClickClose()
    {
        gameObject.SetActive(false);
    }
}
