using Ads;
using UnityEngine;

/// <summary>
/// Plays the music and shows the ad network's videos. The network reports a reward from outside the
/// frame loop, so the reward is handed to the board on the next frame, by the kind of video that the
/// board asked for (type_video): 0 the rescue, 1 a rotation charge, 2 the bomb.
/// </summary>
public class AdmobController : MonoBehaviour
{
    public static AdmobController instance;
    public AudioSource audiosource;
    RewardedVideo rewardBasedVideo;
    Interstitial interstitial;
    bool is_rewarded;

    void Awake()
    {
        instance = this;
        rewardBasedVideo = new RewardedVideo();
        rewardBasedVideo.OnRewarded += () => is_rewarded = true;
        interstitial = new Interstitial();
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("Music", 1) == 1)
        {
            audiosource.Play();
        }
    }

    void Update()
    {
        if (!is_rewarded)
        {
            return;
        }

        is_rewarded = false;
        BlockLayer layer = BlockLayer.instance;
        if (layer.type_video == 0)
        {
            layer.SetVisibleSaveMe(false);
            layer.SaveMeSuccesfull();
        }
        else if (layer.type_video == 1)
        {
            layer.SetCountRotate(1);
        }
        else if (layer.type_video == 2)
        {
            layer.SetBoomLayer(false);
            layer.CreateBlockBoom();
        }
    }

    public void ShowInterstitial()
    {
        interstitial.Show();
    }

    public void ShowRewardBasedVideo()
    {
        rewardBasedVideo.Show();
    }

    public bool IsLoadedReward()
    {
        return rewardBasedVideo.IsLoaded();
    }
}
