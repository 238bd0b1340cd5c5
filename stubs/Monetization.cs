// Stand-in for the Unity Monetization ads SDK (UnityEngine.Monetization). No ad service is reached:
// once initialized every placement is ready; Show prints which placement played and reports `result`.
namespace UnityEngine.Monetization;

public enum ShowResult { Failed, Skipped, Finished }

public delegate void ShowAdFinishCallback(ShowResult result);

public class PlacementContent
{
    internal string placementId;
}

public class ShowAdPlacementContent : PlacementContent
{
    public void Show(ShowAdFinishCallback callback)
    {
        System.Console.WriteLine("ad played: " + placementId);
        callback(Monetization.result);
    }
}

public static class Monetization
{
    public static bool isInitialized;
    public static ShowResult result = ShowResult.Finished; // a viewer who watched to the end; a test may set Skipped
    /// <summary>
    /// gameId and testMode are ignored here, unlike the real SDK.
    /// </summary>
    public static void Initialize(string gameId, bool testMode) => isInitialized = true;
    public static bool IsReady(string placementId) => isInitialized;
    public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent { placementId = placementId };
}
