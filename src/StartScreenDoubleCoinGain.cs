using UnityEngine;

/// <summary>
/// Start-screen button: a rewarded ad starts the double-coin bonus.
/// </summary>
public class StartScreenDoubleCoinGain : MonoBehaviour
{
    public void OnClickDoubleCoin()
    {
        AdActionManager.Instance.AskForAd(() => UIManager.Instance.OnclickDoubleCoin(true), null);
    }
}
