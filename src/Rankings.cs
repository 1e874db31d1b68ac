/*
 * Each frame, sorts every registered AI into one of three lists (still playing, finished, died)
 * and works out the player's place and each AI's place. Finished AIs rank ahead of playing ones,
 * and playing ones rank ahead of died ones. Within the playing and died lists, ranking goes by
 * position along the z axis, highest first. The player's rank counts finished AIs plus the AIs
 * ahead of it, and the AIs are then numbered so that they skip the player's slot. Each rank shown
 * gets a localized suffix, and ResetRanks moves every AI back into the playing list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class sorts the rankings and updates them.
/// </summary>
public class Rankings : MonoBehaviour
{
    public static Rankings Instance { get; private set; }

    public int playerRanking { get; private set; }

    /// <summary>
    /// Last player rank that was acted on. It starts at 0, which no real rank equals, so the first
    /// rank computed always counts as a change.
    /// </summary>
    private int previousPosition = 0;

    // Active AIs, i.e. still playing and not yet died
    private List<RankingAI> rankingsPlaying = new List<RankingAI>();
    // AIs that have finished
    private List<RankingAI> rankingsFinished = new List<RankingAI>();
    // AIs that have died
    private List<RankingAI> rankingsDied = new List<RankingAI>();

    private bool displayRanks = true;
    /// <summary>
    /// Handle to the running bump animation, kept so it can be stopped before a new one starts.
    /// </summary>
    private Coroutine bumpUp;

    private void Awake() 
    {
        Instance = this;
    }

    /// <summary>
    /// Runs after AI.members is filled. Members added to that list after this point are never
    /// wrapped and so never ranked.
    /// </summary>
    private void Start()
    {
        // Since this runs last it has all the AI registered in its list
        foreach (AI member in AI.members)
        {
            rankingsPlaying.Add(new RankingAI(member));
        }
    }

    private void Update()
    {
        UpdateRankings();
    }

    /// <summary>
    /// Hides crowns and labels on every AI in all three lists. Later Update calls still rewrite the
    /// text but leave visibility alone, so the labels stay hidden until ResetRanks.
    /// </summary>
    public void DisableRankDisplays()
    {
        displayRanks = false;

        foreach (RankingAI ai in rankingsPlaying)
        {
            ai.DisableRankIcons();
        }
        foreach (RankingAI ai in rankingsFinished)
        {
            ai.DisableRankIcons();
        }
        foreach (RankingAI ai in rankingsDied)
        {
            ai.DisableRankIcons();
        }
    }

    /// <summary>
    /// Example: rank 2 gives "2" followed by the localized text for Rankings_2.
    /// </summary>
    public string GetPlayerRankingString()
    {
        return playerRanking + GetPositionLetters(playerRanking);
    }

    /// <summary>
    /// The order matters. Finished AIs leave the playing list first, then AIs with CanTrigger false
    /// leave it. The rest are sorted by z before the player's rank is counted against them.
    /// </summary>
    private void UpdateRankings()
    {
        // First update finished ones
        if (rankingsPlaying.Count > 0)
        {
            // This check runs before the death check, so an AI that has finished and also has
            // CanTrigger false is counted as finished.
            List<RankingAI> justFinished = rankingsPlaying.Where(x => x.ai.HasFinished).ToList();
            foreach (RankingAI ai in justFinished)
            {
                justFinished = justFinished.OrderByDescending(o => o.ai.transform.position.z).ToList();

                rankingsPlaying.Remove(ai);
                rankingsFinished.Add(ai);
            }
        }

        // Check if AIs haven't died
        if (rankingsPlaying.Count > 0)
        {
            bool anyDied = false;
            // The died list is re-sorted by z only in a frame where at least one AI joins it.
            List<RankingAI> justDied = rankingsPlaying.Where(x => !x.ai.CanTrigger).ToList();
            foreach (RankingAI ai in justDied)
            {
                anyDied = true;
                rankingsPlaying.Remove(ai);
                rankingsDied.Add(ai);
            }
            if (anyDied)
            {
                rankingsDied = rankingsDied.OrderByDescending(o => o.ai.transform.position.z).ToList();
            }
        }

        // Sort the ones playing
        rankingsPlaying = rankingsPlaying.OrderByDescending(o => o.ai.transform.position.z).ToList();

        // Player ranking
        if (!MainCharacter.Instance.HasFinished)
        {
            // Every finished AI outranks an unfinished player. Example: 1 finished AI, playing AIs
            // at z 10, 8 and 5, player at z 7. The count starts at 2, the AIs at 10 and 8 each add
            // one, and the AI at 5 stops the loop, giving rank 4.
            playerRanking = 1 + rankingsFinished.Count;
            if (MainCharacter.Instance.CanTrigger)
            {
                // Relies on the descending z sort, so the first AI at or behind the player ends
                // the count. A tie on z goes in the player's favour.
                for (int i = 0; i < rankingsPlaying.Count; i++)
                {
                    // Here only comparing Z-axis values
                    if (rankingsPlaying[i].ai.transform.position.z <= MainCharacter.Instance.transform.position.z)
                        break;
                    playerRanking++;
                }
            }
            else
            {
                // When the player has CanTrigger false, it ranks behind every playing AI, and then
                // behind only those died AIs that are further along z.
                playerRanking = playerRanking + rankingsPlaying.Count;
                for (int i = 0; i < rankingsDied.Count; i++)
                {
                    // Here only comparing Z-axis values
                    if (rankingsDied[i].ai.transform.position.z <= MainCharacter.Instance.transform.position.z)
                        break;
                    playerRanking++;
                }
            }

            // Update text and icon only when changed
            if (this.previousPosition != playerRanking)
            {
                // Set crown
                if (playerRanking == 1)
                    MainCharacter.Instance.ToggleCrown(true);
                else if (playerRanking != 1)
                    MainCharacter.Instance.ToggleCrown(false);

                // A lower number is a better rank, so a larger previous value means the player
                // moved up. The first change, from 0, never starts a bump.
                if (this.previousPosition > playerRanking)
                {
                    // Stopping the earlier coroutine keeps two bump animations from running at
                    // once.
                    if (this.bumpUp != null)
                    {
                        StopCoroutine(this.bumpUp);
                    }

                    this.bumpUp = StartCoroutine(PlayerRank.Instance.AnimationBump());
                }

                this.previousPosition = playerRanking;
            }
        }

        // AI rankings 
        int nextRankCalc = 0;

        // Numbering runs across finished, then playing, then died AIs, and skips the player's
        // number. Example: with the player at 2, the AIs get 1, 3, 4 and so on. Once the player
        // has finished, its frozen rank is still the one skipped.
        for (int i = 0; i < rankingsFinished.Count; i++)
        {
            nextRankCalc = playerRanking == (nextRankCalc + 1) ? nextRankCalc + 2 : nextRankCalc + 1;

            rankingsFinished[i].Update(nextRankCalc, GetPositionLetters(nextRankCalc));
        }

        for (int i = 0; i < rankingsPlaying.Count; i++)
        {
            nextRankCalc = playerRanking == (nextRankCalc + 1) ? nextRankCalc + 2 : nextRankCalc + 1;

            rankingsPlaying[i].Update(nextRankCalc, GetPositionLetters(nextRankCalc));
        }

        for (int i = 0; i < rankingsDied.Count; i++)
        {
            nextRankCalc = playerRanking == (nextRankCalc + 1) ? nextRankCalc + 2 : nextRankCalc + 1;

            rankingsDied[i].Update(nextRankCalc, GetPositionLetters(nextRankCalc));
        }
    }

    /// <summary>
    /// Moves every AI back into the playing list. The correct order and lists are rebuilt on the
    /// next Update. Each wrapper's previousPosition returns to 0, so every label is rewritten then.
    /// </summary>
    public void ResetRanks()
    {
        displayRanks = true;
        previousPosition = 0;

        // on reset
        rankingsPlaying.AddRange(rankingsFinished);
        rankingsFinished.Clear();
        rankingsPlaying.AddRange(rankingsDied);
        rankingsDied.Clear();

        foreach (RankingAI ai in rankingsPlaying)
        {
            ai.Reset();
        }
    }

    /// <summary>
    /// Only 1, 2 and 3 have their own suffix. Every other value, including 0, 11 and 21, gets the
    /// default text.
    /// </summary>
    private string GetPositionLetters(int pos)
    {
        switch (pos)
        {
            case 1:
                return SC_LanguageManager.GetText((int)SC_LanguageManager.Element_UI.Rankings_1);
            case 2:
                return SC_LanguageManager.GetText((int)SC_LanguageManager.Element_UI.Rankings_2);
            case 3:
                return SC_LanguageManager.GetText((int)SC_LanguageManager.Element_UI.Rankings_3);
            default:
                return SC_LanguageManager.GetText((int)SC_LanguageManager.Element_UI.Rankings_Default);
        }
    }

    /// <summary>
    /// Pairs an AI with the first Text found in its children, and remembers the last rank written
    /// so the UI is touched only on change.
    /// </summary>
    private class RankingAI
    {
        public RankingAI(AI someAI)
        {
            this.previousPosition = 0;

            this.ai = someAI;
            this.text = someAI.GetComponentInChildren<Text>();
        }

        public void Update(int num, string th)
        {
            if (this.previousPosition != num)
            {
                this.text.text = num + th;

                // When rankIcons is false, only the text changes. The crown and label visibility
                // keep the hidden state set by DisableRankIcons.
                if (this.rankIcons)
                {
                    // AI Crown
                    if (num == 1)
                    {
                        this.ai.ToggleCrown(true);
                        // Hide ranking if crown, since there can only be one first position at a time
                        this.text.gameObject.SetActive(false);
                    }
                    else if (num != 1)
                    {
                        this.ai.ToggleCrown(false);
                        this.text.gameObject.SetActive(true);
                    }
                }

                this.previousPosition = num;
            }
        }

        /// <summary>
        /// Hides the crown and label and clears the stored rank, so the next Update with any rank
        /// from 1 up rewrites the text and sets visibility again.
        /// </summary>
        public void Reset()
        {
            this.previousPosition = 0;
            this.rankIcons = true;
            this.ai.ToggleCrown(false);
            this.text.gameObject.SetActive(false);
        }

        public void DisableRankIcons()
        {
            this.rankIcons = false;
            this.ai.ToggleCrown(false);
            this.text.gameObject.SetActive(false);
        }

        public Text text { get; private set; }

        public AI ai { get; private set; }

        private int previousPosition;

        private bool rankIcons = true;
    }
}
