using System.Collections;
using UnityEngine;

public class CoinAnimation : MonoBehaviour
{
    static CoinAnimation Instance;

    [SerializeField]
    private RectTransform img_coin;
    [SerializeField]
    [Range(0.1f, 2f)]
    private float duration = 0.5f;

    void Awake()
    {
        Instance = this;
    }

    public static void LaunchCoinAnimation()
    {
        Instance.StartCoroutine(Instance.FlyToCoinsCount());
    }

    /// <summary>
    /// Flies the end screen's coin to the coins HUD on real time, then hides it back at its place.
    /// </summary>
    IEnumerator FlyToCoinsCount()
    {
        Vector3 start = img_coin.position;
        img_coin.gameObject.SetActive(true);
        float elapsedTime = 0;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            img_coin.position = Vector3.Lerp(start, UIManager.Instance.GetCoinsCountImg().position, elapsedTime / duration);
            yield return null;
        }
        img_coin.gameObject.SetActive(false);
        img_coin.position = start;
    }
}
