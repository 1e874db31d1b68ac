/*
 * Checks single rules of the game: rankings, the coin shortening, the double-coin timer, the ad
 * request queue, interstitials, the jump record and the AI boost and obstacle flags. Most tests
 * set positions, flags, saved values or ad events directly after a plain Launch, instead of
 * playing races to reach each case. Drop is the shared helper that puts a racer out of a race at a
 * chosen z.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on.
/// </summary>
public class RuleTests : Harness
{
    /// <summary>
    /// The racer is put low, at y -19.9, at the given z and bounced straight down. Past the end
    /// line at z 700 this counts as finished, and before it as dropped out.
    /// </summary>
    static void Drop(Racer racer, float z)
    {
        racer.transform.position = new Vector3(0, -19.9f, z);
        racer.SetModeBounce(-Vector3.up);
    }

    [Fact]
    public void Rankings_put_finished_AIs_ahead_and_dropped_out_racers_behind_with_suffixes_crown_and_bump()
    {
        Launch();
        Named("t_HudScreen").SetActive(true);
        Assert.True(Named("Player crown").activeSelf);
        // Bot 1 finishes at 750, Bot 2 drops out at 100, Bot 3 is at 300 and the player at 200.
        // That ranks Bot 1, Bot 3, the player and then Bot 2, so the crown moves to Bot 1 and the
        // player is 3rd.
        Drop(Bot(1), 750);
        Drop(Bot(2), 100);
        Bot(3).transform.position = new Vector3(0, 0, 300);
        Player.transform.position = new Vector3(0, 0, 200);
        Do("wait 0.1");
        Assert.True(Bot(1).HasFinished && !Bot(2).CanTrigger);
        Assert.Equal("3rd", Rankings.Instance.GetPlayerRankingString());
        Assert.False(Named("Player crown").activeSelf);
        Assert.True(Named("AI 1 crown").activeSelf);
        Assert.False(Named("AI 1 rank").activeSelf);
        Assert.Equal(("2nd", "4th"), (TextOf("AI 3 rank"), TextOf("AI 2 rank")));

        // Passing Bot 3 makes the player 2nd and Bot 3 3rd, and the rank label shrinks below scale
        // 1 as it bumps.
        Player.transform.position = new Vector3(0, 0, 400);
        Engine.Frame();
        Assert.Equal("2nd", Rankings.Instance.GetPlayerRankingString());
        Assert.Equal("3rd", TextOf("AI 3 rank"));
        Assert.True(Named("txt_rank").transform.localScale.x < 1);

        // The dropped-out racers rank by distance: Bot 3 at 150 ahead of Bot 2 at 100 ahead of the
        // player at 50, so the player is 4th.
        Drop(Bot(3), 150);
        Drop(Player, 50);
        Do("wait 0.1");
        Assert.Equal("4th", TextOf("txt_rank"));
        Assert.Equal(("2nd", "3rd"), (TextOf("AI 3 rank"), TextOf("AI 2 rank")));
    }

    [Theory]
    [InlineData(999, "999")]
    [InlineData(1234, "1.23K")]
    [InlineData(123456, "123.5K")]
    [InlineData(2500000, "2.5M")]
    public void The_coins_hud_shortens_thousands_and_millions(int coins, string shown)
    {
        Launch();
        UIManager.Instance.UpdateCoinsHud(coins);
        Assert.Equal(shown, TextOf("txt_hud_coinsCount"));
    }

    [Theory]
    [InlineData(450, true)]
    [InlineData(700, false)]
    public void A_saved_double_coin_bonus_resumes_only_within_its_ten_minutes(int secondsAgo, bool resumed)
    {
        // A bonus started 450 s ago has 150 s left, shown as 02:30. One started 700 s ago is past
        // its 600 s and is not resumed, so the timer reads 10:00.
        Save.s_date_double_coin = DateTime.Now.AddSeconds(-secondsAgo).ToString();
        SC_SaveManager.Save();
        Launch();
        Assert.Equal(resumed, UIManager.Instance.isDouble);
        Assert.StartsWith(resumed ? "02:" : "10:00", TextOf("txtTimer"));
    }

    [Fact]
    public void Ad_requests_go_one_at_a_time_and_the_reward_comes_after_the_ad()
    {
        Launch();
        int first = 0, second = 0, cancelled = 0;
        // Two requests are made at once. After 0.1 s only the first is rewarded, and the second
        // gets neither callback.
        AdActionManager.Instance.AskForAd(() => first++, () => cancelled++);
        AdActionManager.Instance.AskForAd(() => second++, () => cancelled++);
        Assert.Equal(0, first);
        Do("wait 0.1");
        Assert.Equal((1, 0, 0), (first, second, cancelled));
        // Once the first ad is over, a new request is served; its reward adds to second.
        AdActionManager.Instance.AskForAd(() => second++, null);
        Do("wait 0.1");
        Assert.Equal(1, second);
    }

    [Fact]
    public void An_ad_request_nobody_listens_to_is_cancelled_and_the_next_one_is_taken()
    {
        Launch();
        // A manager on an object of its own hears no ad events, so each request is cancelled at
        // once.
        AdActionManager lone = new GameObject("lone").AddComponent<AdActionManager>();
        int cancelled = 0;
        lone.AskForAd(() => { }, () => cancelled++);
        lone.AskForAd(() => { }, () => cancelled++);
        Assert.Equal(2, cancelled);
    }

    [Fact]
    public void A_rewarded_video_closed_before_its_end_cancels_the_request_and_frees_the_next()
    {
        Launch();
        Action<IronSourcePlacement> reward = IronSourceEvents.onRewardedVideoAdRewardedEvent;
        // With the reward handler removed, the video closes unrewarded and the request is
        // cancelled. Restoring the handler lets the next request be rewarded.
        IronSourceEvents.onRewardedVideoAdRewardedEvent = null;
        int rewarded = 0, cancelled = 0;
        AdActionManager.Instance.AskForAd(() => rewarded++, () => cancelled++);
        Do("wait 1.5");
        Assert.Equal((0, 1), (rewarded, cancelled));
        IronSourceEvents.onRewardedVideoAdRewardedEvent = reward;
        AdActionManager.Instance.AskForAd(() => rewarded++, () => cancelled++);
        Do("wait 1.5");
        Assert.Equal((1, 1), (rewarded, cancelled));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void After_collect_an_interstitial_shows_once_the_gap_has_passed_unless_no_ads_was_bought(bool noAds, bool shown)
    {
        Save.b_noads = noAds;
        SC_SaveManager.Save();
        Launch();
        // Set after Launch, a 5 s gap runs out during the 23 s of Win, so collect can be followed
        // by an interstitial unless no-ads was bought.
        AdManager.f_interstitialTimerStartValue = 5;
        Win();
        Assert.Equal(shown, Do("collect", "wait 1").Contains("interstitial shown"));
    }

    [Fact]
    public void A_record_not_beaten_is_kept_and_the_jump_label_stays_hidden()
    {
        // A win jumps 60, which does not beat 100, so the record stays and the jump label is
        // hidden.
        Save.i_LongJump = 100;
        SC_SaveManager.Save();
        Launch();
        Win();
        Assert.False(Named("current jump").GetComponent<UnityEngine.UI.Text>().enabled);
        Assert.Equal((2, 100), (Save.i_levels, Save.i_LongJump));
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 1)]
    public void Only_AIs_that_take_boosts_are_boosted_by_the_ring(bool takeBoosts, int shots)
    {
        Launch();
        // The player's boost always prints one "Shoot"; Bot 1 adds a second only when it takes
        // boosts.
        Bot(1).takeBoosts = takeBoosts;
        Assert.Equal(shots, Count(Win(), "Ring: Shoot"));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void Only_AIs_that_collide_with_obstacles_bounce_off_them(bool collide, int bumps)
    {
        Launch();
        // Only Bot 2 is expected to bump in this race, and only when it collides with obstacles.
        Bot(2).collideWithObstacles = collide;
        Assert.Equal(bumps, Count(Win(), "Obstacle: Bump"));
    }
}
