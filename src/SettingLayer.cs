/*
 * Shows the stored music setting in txt_music and passes each button click to the single
 * registered listener. The click handlers call the listener directly, so it must be registered
 * before the panel can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause panel: resume, music on or off (kept in PlayerPrefs as "Music"), and the leaderboard.
/// </summary>
public class SettingLayer : MonoBehaviour
{
    public interface ISettingLayerListener
    {
        void SettingLayer_Play();
        void SettingLayer_ChangeAudioSetting(bool isEnabled);
        void SettingLayer_ShowLeaderBoard();
    }

    public Text txt_music;
    ISettingLayerListener listener;

    public void addSettingLayerListener(ISettingLayerListener listener)
    {
        this.listener = listener;
    }

    public void show()
    {
        txt_music.text = PlayerPrefs.GetInt("Music", 1) == 1 ? "on" : "off";
    }

    public void ClickPlay()
    {
        listener.SettingLayer_Play();
    }

    public void ClickMusic()
    {
        // A missing key counts as on, so the first click stores 0 and reports false.
        bool is_enabled = PlayerPrefs.GetInt("Music", 1) == 0;
        PlayerPrefs.SetInt("Music", is_enabled ? 1 : 0);
        // The label is refreshed from the value just saved, before the listener hears of the
        // change.
        show();
        listener.SettingLayer_ChangeAudioSetting(is_enabled);
    }

    public void ClickLeaderBoard()
    {
        listener.SettingLayer_ShowLeaderBoard();
    }
}
