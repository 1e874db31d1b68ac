using UnityEngine;

/// <summary>
/// End-screen button: after a rewarded ad the run's coins are multiplied, then collected.
/// </summary>
public class MultiplyCoinEarn : MonoBehaviour
{
    public const int Multiplier = 3;

    public void OnClickMultiply()
    {
        AdActionManager.Instance.AskForAd(MultiplyAndCollect, null);
    }

    void MultiplyAndCollect()
    {
        GameManager.Instance.collectedCoins *= Multiplier;
        UIManager.Instance.UpdateCollectedCoinsHud(0, true);
        UIManager.Instance.ClickCollect();
    }
}
