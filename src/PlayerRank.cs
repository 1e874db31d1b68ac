/*
 * Every frame, copies the player's ranking string from Rankings into its label. AnimationBump
 * returns the UI's pop coroutine on that label for a caller to start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD label of the player's place.
/// </summary>
public class PlayerRank : MonoBehaviour
{
    public static PlayerRank Instance { get; private set; }

    [SerializeField]
    private Text txt_rank;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        txt_rank.text = Rankings.Instance.GetPlayerRankingString();
    }

    public IEnumerator AnimationBump()
    {
        return UIManager.Instance.ObjectPop(0.3f, txt_rank.transform);
    }
}
