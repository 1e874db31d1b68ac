/*
 * Runs each race from start to end. Start subscribes Collect to the UI's collect event and passes
 * the saved level and coins to ResetUI. While the in-game flag is set, Update checks the player
 * every frame and calls EndRace once the player finishes or can no longer trigger. EndRace saves a
 * win, clears the flag and shows the end screen. Collect banks the run's coins and fades to
 * NextRace, which resets the racers, ranks, cameras and UI for another start.
 */
using UnityEngine;

/// <summary>
/// Conducts the race: the start screen, the end of the race, collecting the coins and the next race.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [SerializeField]
    private MainCamera mainCamera;

    public int collectedCoins { get; set; }
    public bool gameWon { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UIManager.Instance.OnClickCollect += Collect;
        UIManager.Instance.ResetUI(SC_SaveManager.saveContainer.i_levels, SC_SaveManager.saveContainer.i_coins, 0);
    }

    void Update()
    {
        // The in-game flag is set by StartGame and cleared here, so the race ends once.
        if (AdManager.b_IsInGame && (MainCharacter.Instance.HasFinished || !MainCharacter.Instance.CanTrigger))
        {
            EndRace();
        }
    }

    void EndRace()
    {
        gameWon = MainCharacter.Instance.HasFinished;
        AdManager.b_IsInGame = false;
        Rankings.Instance.DisableRankDisplays();
        if (gameWon)
        {
            SC_CinematicCamera.instance.StartFinishCinematic();
            SC_SaveManager.saveContainer.i_levels++;
            // The distance past the end line, truncated: a landing at z 745.8 with the line at 700
            // gives 45, stored only if it beats the best so far.
            int longJump = (int)(MainCharacter.Instance.transform.position.z - EndLevel.Instance.transform.position.z);
            if (longJump > SC_SaveManager.saveContainer.i_LongJump)
            {
                SC_SaveManager.saveContainer.i_LongJump = longJump;
            }
            SC_SaveManager.Save();
        }
        UIManager.Instance.UpdateCollectedCoinsHud(0, true);
        UIManager.Instance.DisplayEnd(gameWon ? SC_DailyMission.e_statecalled.onWin : SC_DailyMission.e_statecalled.onLoss);
    }

    void Collect()
    {
        // Coins are banked here, so a multiply done earlier by MultiplyCoinEarn is already
        // counted.
        SC_SaveManager.saveContainer.i_coins += collectedCoins;
        SC_SaveManager.Save();
        UIManager.Instance.UpdateCoinsHud(SC_SaveManager.saveContainer.i_coins);
        UIManager.Instance.LevelBlackFade(NextRace);
    }

    void NextRace()
    {
        MainCharacter.Instance.ResetToStart();
        foreach (AI member in AI.members)
        {
            member.ResetToStart();
        }
        collectedCoins = 0;
        Rankings.Instance.ResetRanks();
        SC_CinematicCamera.instance.ResetCameraCinematic();
        mainCamera.InstantTeleport();
        UIManager.Instance.ResetUI(SC_SaveManager.saveContainer.i_levels, SC_SaveManager.saveContainer.i_coins, 0);
        AdManager.Instance.TryCallInterstitalAd();
    }

    /// <summary>
    /// Adds n coins to the run, twice as many while the double-coin bonus runs.
    /// </summary>
    public void AddCoinsCustom(int n)
    {
        // With n = 5 and the bonus on, 10 coins are added.
        collectedCoins += UIManager.Instance.isDouble ? 2 * n : n;
        UIManager.Instance.UpdateCollectedCoinsHud(0, true);
    }

    public void SpeedBoost(float duration)
    {
        mainCamera.StartZoomFade(duration);
    }

    public void SpeedBoost2(float duration)
    {
        mainCamera.StartZoomFade2(duration);
    }
}
