/*
 * Wraps Unity Monetization: Awake stores a static instance and initializes the SDK once, and the
 * two Play methods map to placement ids and show an ad only when that placement is ready.
 */
using UnityEngine;
using UnityEngine.Monetization;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;
    private string appId = "YOUR_GAME_ID";
    private string rewardedVideo = "rewardedVideo";
    private string normalVideo = "video";

    void Awake()
    {
        instance = this;
        if (!Monetization.isInitialized)
        {
            Monetization.Initialize(appId, false);
        }
    }

    public void PlayAd(string video, ShowAdFinishCallback callback)
    {
        // If the placement is not ready, or its content is not a show-ad placement, nothing
        // happens and the callback is never invoked.
        if (Monetization.IsReady(video))
        {
            ShowAdPlacementContent ad = Monetization.GetPlacementContent(video) as ShowAdPlacementContent;

            if (ad != null)
            {
                ad.Show(callback);
            }
        }
    }

    public void PlaySimpleAd(ShowAdFinishCallback callback)
    {
        PlayAd(normalVideo, callback);
    }

    public void PlayRewardedAd(ShowAdFinishCallback callback)
    {
        PlayAd(rewardedVideo, callback);
    }

}
