using UnityEngine.Advertisements;

public class Ads
{
    const string placementId = "rewardedVideo";

    /// <summary>
    /// A rewarded ad watched to the end continues the lost level.
    /// </summary>
    public void ShowAds(GameManager gameManager)
    {
        ShowRewardedAd((ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                gameManager.gameState = "Continue";
            }
        });
    }

    /// <summary>
    /// A rewarded ad watched to the end pays the garage reward.
    /// </summary>
    public void ShowAds(GarageManager garageManager)
    {
        ShowRewardedAd((ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                garageManager.GetReward();
            }
        });
    }

    void ShowRewardedAd(System.Action<ShowResult> onResult)
    {
        if (Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = onResult;
            Advertisement.Show(placementId, options);
        }
    }
}
