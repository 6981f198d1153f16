using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over panel: the score, the best and a mark for a new best; replay and leaderboard.
/// </summary>
public class GameOver : MonoBehaviour
{
    public interface IGameOverListener
    {
        void GameOver_ShowLeaderBoard();
    }

    public Text txt_score;
    public Text txt_best;
    public GameObject new_best;
    IGameOverListener listener;

    public void addGameOverListener(IGameOverListener listener)
    {
        this.listener = listener;
    }

    public void show(int score, int best, bool is_best)
    {
        gameObject.SetActive(true);
        txt_score.text = score.ToString();
        txt_best.text = best.ToString();
        new_best.SetActive(is_best);
    }

    public void ClickReplay()
    {
        Application.LoadLevel("GameScreen");
    }

    public void ClickLeaderBoard()
    {
        listener.GameOver_ShowLeaderBoard();
    }
}
