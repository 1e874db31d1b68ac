/*
 * Checks each job of the game from a fresh launch. Saved state is written before launching, and
 * then the game is driven with typed commands such as "play", "tap", "wait N", "collect", or by
 * stepping Engine.Frame one frame at a time. Results are read from printed text, named scene
 * objects, the save and static singletons. Win plays, waits 3 s, taps and waits 20 s, so most
 * end-of-race checks follow a full race. Saved values pass through SC_SaveManager.Save before
 * Launch because Launch drops the cached save.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the game, each from the start: the host's scenes and typed commands.
/// </summary>
public class JobTests : Harness
{
    [Theory]
    [InlineData("accept", true)]
    [InlineData("refuse", false)]
    public void Launch_saves_the_consent_answer_and_starts_analytics_and_its_inter_timer_only_with_it(string answer, bool consent)
    {
        // Accepting starts analytics and lets the command-center value 45 replace the start value
        // 30 set by Harness. Refusing saves false and leaves the timer at 30.
        string printed = Launch("KETCHAPP_GDPR=" + answer, "GA_COMMAND_CENTER=inter_timer=45");
        Assert.Equal(consent, Save.b_gdpr_accepted);
        Assert.Equal(consent, printed.Contains("[GameAnalytics] initialized"));
        Assert.Equal(consent ? 45 : 30, AdManager.f_interstitialTimerStartValue);
        // Exactly one UIManager shows the game scene was loaded once, not twice.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIManager>());
        Assert.Contains(Save.s_ab_group, new[] { "A", "B" });
    }

    [Fact]
    public void A_shown_promotion_loads_the_game_once_it_is_closed()
    {
        string printed = Launch("KETCHAPP_PROMO=show");
        // The promotion must be closed, and its close printed, before IronSource starts
        // initializing.
        Assert.True(printed.IndexOf("OnPromotionClosed") < printed.IndexOf("[IronSource] init"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIManager>());
    }

    [Fact]
    public void With_no_ads_bought_the_game_loads_at_once_without_interstitials_banner_or_remove_ads_button()
    {
        // Written to the save file first, because Launch forgets the cached container and the game
        // starts from what was saved.
        Save.b_noads = true;
        SC_SaveManager.Save();
        // Eleven seconds is past the 10 s at which the banner test below expects the banner to
        // show, so its absence here is meaningful.
        string printed = Launch() + Do("wait 11");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIManager>());
        Assert.DoesNotContain("[Ketchapp] no promotion", printed);
        Assert.DoesNotContain("interstitial loaded", printed);
        Assert.DoesNotContain("banner loaded", printed);
        Assert.False(Named("go_removeAdsButton").activeSelf);
    }

    [Fact]
    public void The_start_screen_shows_race_wheel_levels_coins_record_and_shop_dot()
    {
        // The saved level and record come back on the start screen. For example, 1234 coins are
        // shown shortened as 1.23K, as RuleTests checks for other sums.
        Save.i_levels = 7;
        Save.i_coins = 1234;
        Save.i_LongJump = 42;
        SC_SaveManager.Save();
        Launch();
        Do("wait 1");
        Assert.Equal("RACE 7", TextOf("txt_RaceStartScreen"));
        Assert.Equal("3/4", TextOf("txt_WheelCountStartScreen"));
        Assert.Equal(("7", "8"), (TextOf("txt_currentLevel"), TextOf("txt_nextLevel")));
        Assert.Equal("1.23K", TextOf("txt_hud_coinsCount"));
        Assert.Equal("42", TextOf("record"));
        Assert.True(Named("go_notificationIcon").activeSelf);
        Assert.True(Named("go_removeAdsButton").activeSelf);
    }

    [Fact]
    public void Settings_open_and_close_and_sound_and_vibration_are_saved_and_kept_on_restart()
    {
        Launch();
        // Only "settings open" is needed to show the panel; "settings close" hides it again.
        Do("settings open");
        Assert.True(Named("parametersScreens").activeSelf);
        Do("settings close", "sound off", "vibration off");
        Assert.False(Named("parametersScreens").activeSelf);
        Assert.Equal(0, AudioListener.volume);
        // A second Launch builds a new Game that reads the save file, so the volume of 0 and both
        // toggles off must come from saved choices.
        Launch();
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Named("toggleSound").GetComponent<Toggle>().isOn);
        Assert.False(Named("toggleVibration").GetComponent<Toggle>().isOn);
        // The Collect test expects "[Haptic] Failure" after a win and collect; with vibration off,
        // nothing haptic may print.
        Assert.DoesNotContain("[Haptic]", Win() + Do("collect"));
    }

    [Fact]
    public void Links_open_the_app_then_the_web_page_rate_closes_its_popup_and_privacy_asks_consent_again()
    {
        Launch();
        // The app link is printed at once, and the web page only after about a second, so it is
        // absent here and present after "wait 1.1".
        string printed = Do("facebook");
        Assert.Contains("fb://", printed);
        Assert.DoesNotContain("https://www.facebook.com", printed);
        Assert.Contains("https://www.facebook.com", Do("wait 1.1"));
        // The rating popup is opened by hand so that "rate" can be seen closing it.
        Named("PopUpNotationScreen").SetActive(true);
        Assert.Contains("market://", Do("rate"));
        Assert.False(Named("PopUpNotationScreen").activeSelf);
        // The answer is set in the environment before "privacy", since the consent dialog reads it
        // when it asks again.
        Environment.SetEnvironmentVariable("KETCHAPP_GDPR", "accept");
        Do("privacy", "wait 0.1");
        Assert.True(Save.b_gdpr_accepted);
    }

    [Fact]
    public void Play_shows_the_hud_runs_the_racers_sweeps_the_camera_and_starts_the_ad_timer()
    {
        Launch("KETCHAPP_GDPR=accept");
        // Half a second after "play", the player is past z 10 and every AI past z 2. The cinematic
        // camera stays on through the run-up and is off half a second after the tap.
        string printed = Do("play", "wait 0.5");
        Assert.True(Named("t_HudScreen").activeSelf);
        Assert.False(Named("startScreen").activeSelf);
        Assert.True(Player.transform.position.z > 10);
        Assert.All(AI.members, ai => Assert.True(ai.transform.position.z > 2));
        Assert.Contains("progression Start Level1", printed);
        Assert.True(AdManager.b_IsInGame);
        Assert.True(SC_CinematicCamera.instance.cam_cinematic.enabled);
        Do("wait 3", "tap", "wait 0.5");
        Assert.False(SC_CinematicCamera.instance.cam_cinematic.enabled);
    }

    [Fact]
    public void At_the_run_up_end_time_slows_for_the_prompt_and_a_tap_restores_it_and_jumps()
    {
        Launch();
        // At 1.5 s the time scale is 0.1 with the prompt showing. A tap restores 1, and within 0.2
        // s the player rises more than 2 units.
        Do("play", "wait 1.5");
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(Named("_tapToPlay").activeSelf);
        float y = Player.transform.position.y;
        Do("tap", "wait 0.2");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Named("_tapToPlay").activeSelf);
        Assert.True(Player.transform.position.y > y + 2);
    }

    [Fact]
    public void Without_a_tap_the_prompt_stops_and_the_player_falls_and_dies_with_a_white_flash_then_the_loss_screen()
    {
        Launch();
        // With no tap by 11.1 s, the slow-down and prompt are gone. Frames are then stepped, at
        // most 300, until the player can no longer trigger.
        Do("play", "wait 11.1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Named("_tapToPlay").activeSelf);
        for (int i = 0; i < 300 && Player.CanTrigger; i++)
            Engine.Frame();
        Assert.False(Player.CanTrigger);
        Assert.True(Named("overlayAlphaColor").activeSelf);
        // A green channel of 1 on the overlay is what this test takes for the white flash.
        Assert.Equal(1, Named("overlayAlphaColor").GetComponent<Image>().color.g);
        Do("wait 3");
        Assert.False(Bot(3).CanTrigger);
        Assert.Equal("lossColor", Named("img_end").GetComponent<Image>().sprite.name);
        Assert.Equal("CONTINUE", TextOf("collectButton label"));
        // A loss keeps the level at 1 and the jump record at 0.
        Assert.Equal((1, 0), (Save.i_levels, Save.i_LongJump));
    }

    [Fact]
    public void The_progress_bar_and_flag_follow_the_player_to_the_end_line()
    {
        Launch();
        Do("play", "wait 0.5");
        float fill = Named("LevelProgression").GetComponent<Image>().fillAmount;
        // The fill is z divided by 700, the end line, and the flag's x is the fill times 100: at z
        // 70 the fill is 0.1 and the flag's x is 10.
        Assert.Equal(Player.transform.position.z / 700, fill, 3);
        Assert.Equal(fill * 100, Named("DrapeauProgression").transform.position.x, 2);
    }

    [Fact]
    public void A_ring_snaps_turns_and_boosts_the_player_once_and_the_camera_zooms()
    {
        Launch();
        // 1.3 s after the tap the player has reached the ring, which must print "Shoot" once.
        string printed = Do("play", "wait 3", "tap", "wait 1.3");
        Assert.True(Player.IsInvincible && Player.b_isInBoostState);
        Assert.Equal(1, Count(printed, "Ring: Shoot"));
        // A forward y of about 0.707 is a ring tilted 45 degrees upward.
        Assert.Equal(0.707f, Named("Ring").transform.forward.y, 2);
        Assert.True((Camera.main.transform.position - Player.transform.position).magnitude < 15);
        // Entering the ring trigger a second time by hand must print no new "Shoot".
        Message(Named("Ring Trigger").GetComponent<Trigger>(), "OnTriggerEnter", Player.GetComponent<BoxCollider>());
        Assert.Equal(0, Count(Do("wait 0.1"), "Ring: Shoot"));
    }

    [Fact]
    public void The_player_bounces_back_off_the_wall_it_hit_with_sound_and_the_long_obstacle_bounces_it_up()
    {
        Launch();
        // Without a tap the player hits a wall by 10.5 s. One second later its z has gone back by
        // more than 1 unit.
        string printed = Do("play", "wait 10.5");
        Assert.Contains("[Sound] bounce", printed);
        Assert.Contains("[Haptic] Failure", printed);
        float z = Player.transform.position.z;
        Do("wait 1");
        Assert.True(Player.transform.position.z < z - 1);

        Launch();
        Win();
        // After a full race the player ends at z 760, checked to the nearest unit.
        Assert.Equal(760, Player.transform.position.z, 0);
        Material mat = new Material();
        Named("Obstacle").GetComponent<Obstacle>().ChangeMaterial(mat);
        Assert.Same(mat, Named("Obstacle Mesh").GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void A_loop_carries_the_player_round_with_a_zoom_launches_it_and_ignores_a_second_entry()
    {
        Launch();
        Do("play", "wait 3", "tap");
        // Frames are stepped one by one, at most 600, until the loop takes the player.
        for (int i = 0; i < 600 && !Player.isLooping; i++)
            Engine.Frame();
        Assert.True(Player.isLooping);
        string printed = Do("wait 0.25");
        Assert.True(Camera.main.fieldOfView < 58);
        // A second entry into the loop by hand must not print a second "Looping: looping".
        Message(Named("Looping").GetComponent<loopingManager>(), "OnTriggerEnter", Player.GetComponent<BoxCollider>());
        printed += Do("wait 1");
        Assert.Equal(1, Count(printed, "Looping: looping"));
        Assert.True(Player.IsInvincible);
        Do("wait 1");
        Assert.False(Player.isLooping);
        float z = Player.transform.position.z;
        Do("wait 0.5");
        // Half a second after leaving the loop the player has moved 50 units, that is 100 units
        // per second.
        Assert.Equal(50, Player.transform.position.z - z, 0);
    }

    [Fact]
    public void Past_the_end_line_the_jump_marker_follows_the_player_and_a_100_unit_band_pays_50_coins()
    {
        Launch();
        Do("play", "wait 3", "tap");
        // Frames run until the player passes z 700, at most 1200. The extra frame after that lets
        // the marker and coin band update.
        for (int i = 0; i < 1200 && Player.transform.position.z <= 700; i++)
            Engine.Frame();
        Engine.Frame();
        Assert.True(Named("go_cur_long_jump").activeSelf);
        Assert.Equal(Player.transform.position.z, Named("go_cur_long_jump").transform.position.z);
        Assert.True(Named("current jump").GetComponent<Text>().enabled);
        // The first 100-unit band past the end line pays 50 coins, shown as "+50".
        Assert.Equal(50, GameManager.Instance.collectedCoins);
        Assert.Equal("+50", TextOf("txt_amount"));
    }

    [Fact]
    public void A_finish_shows_the_place_win_sprite_collect_text_panels_multiply_amount_and_saves_level_and_record()
    {
        Launch("KETCHAPP_GDPR=accept");
        string printed = Win();
        Assert.Equal("1st PLACE", TextOf("txt_end"));
        Assert.Equal("winColor", Named("img_end").GetComponent<Image>().sprite.name);
        Assert.Equal("COLLECT", TextOf("collectButton label"));
        // The multiply button offers 150, three times the 50 coins of this run, as the Multiply
        // test confirms.
        Assert.Equal("150", TextOf("txt_coinMultiplyBtn"));
        Assert.True(Named("collectButton").activeSelf && Named("btnMultiply").activeSelf && Named("t_coins").activeSelf);
        Assert.False(Named("AI 2 rank").activeSelf);
        Assert.Contains("progression Complete game score 1", printed);
        Assert.Contains("cross-promo square", printed);
        Assert.True(SC_CinematicCamera.instance.cam_cinematic.enabled);
        // A win raises the level from 1 to 2 and saves 60 as the jump record.
        Assert.Equal((2, 60), (Save.i_levels, Save.i_LongJump));
    }

    [Fact]
    public void Collect_saves_the_coins_and_resets_for_the_next_race()
    {
        Launch();
        Win();
        string printed = Do("collect");
        Assert.Contains("[Haptic] Failure", printed);
        Assert.True(Named("img_coin").activeSelf);
        // The 50 run coins go into the save and the HUD.
        Assert.Equal(50, Save.i_coins);
        Assert.Equal("50", TextOf("txt_hud_coinsCount"));
        Assert.False(Named("collectButton").activeSelf || Named("btnMultiply").activeSelf);
        Assert.True(Named("overlayAlphaColor").activeSelf);
        // After 1.5 s the next race is ready: RACE 2, each racer back at its startPosition and the
        // run coins back at 0.
        printed += Do("wait 1.5");
        Assert.Equal("RACE 2", TextOf("txt_RaceStartScreen"));
        Assert.Equal("60", TextOf("record"));
        Assert.All(AI.members.Append<Racer>(Player), racer => Assert.Equal(racer.startPosition, racer.transform.position));
        Assert.Equal(0, GameManager.Instance.collectedCoins);
        Assert.True(Named("AI 2 rank").activeSelf);
        // No interstitial shows because the 30 s start value set by Harness has not run out;
        // RuleTests shortens it to 5 to see one.
        Assert.DoesNotContain("interstitial shown", printed);
    }

    [Fact]
    public void Double_coin_watches_an_ad_then_counts_down_greyed_doubles_the_coins_and_resumes_after_a_restart()
    {
        Launch();
        Do("double", "wait 2.5");
        // The bonus lasts ten minutes: 600 s less 2.5 s is 597.5 s, shown as 09:57.
        Assert.Equal("09:57", TextOf("txtTimer"));
        Assert.False(Named("btnDoubleCoin").GetComponent<Button>().enabled);
        // A red channel of 0.4 is how the greyed button is checked.
        Assert.Equal(0.4f, Named("btnDoubleCoin").GetComponent<Image>().color.r, 3);
        Win();
        // With the bonus running, the 50 coins of a win are doubled to 100.
        Assert.Equal(100, GameManager.Instance.collectedCoins);
        Launch();
        // The restarted game resumes the bonus from its saved start, so the timer still reads 09:.
        Assert.True(UIManager.Instance.isDouble);
        Assert.StartsWith("09:", TextOf("txtTimer"));
    }

    [Fact]
    public void Multiply_watches_an_ad_then_collects_three_times_the_run_coins()
    {
        Launch();
        Win();
        Do("multiply", "collect", "wait 2");
        // Three times the 50 coins of the run gives 150.
        Assert.Equal(150, Save.i_coins);
        Assert.Equal("150", TextOf("txt_hud_coinsCount"));
    }

    [Fact]
    public void Without_an_ad_neither_the_double_coin_bonus_nor_the_multiply_starts()
    {
        // With no ad to fill, the double-coin bonus does not start, the timer stays at 10:00, no
        // coins are added and the collect button stays up.
        Launch("IRONSOURCE_FILL=none");
        Do("double", "wait 1");
        Assert.False(UIManager.Instance.isDouble);
        Assert.Equal("10:00", TextOf("txtTimer"));
        Win();
        Do("multiply", "wait 1");
        Assert.Equal(0, Save.i_coins);
        Assert.True(Named("collectButton").activeSelf);
    }

    [Fact]
    public void The_banner_loads_at_5_s_and_shows_at_10_s_and_HideAds_destroys_it()
    {
        // At 3.5 s no banner is loaded, by 4.5 s it is loaded but not shown, and by 9.5 s it is
        // shown.
        string printed = Launch() + Do("wait 3.5");
        Assert.DoesNotContain("banner loaded", printed);
        printed = Do("wait 1");
        Assert.Contains("banner loaded", printed);
        Assert.DoesNotContain("banner shown", printed);
        Assert.Contains("banner shown", Do("wait 5"));
        AdManager.Instance.HideAds();
        // HideAds must print the hide and then the destroy as its last two lines.
        Assert.EndsWith("banner hidden\n[IronSource] banner destroyed\n", Output);
    }

    [Fact]
    public void The_gameplay_camera_follows_smoothly_and_the_cinematic_camera_finishes_and_resets()
    {
        Launch();
        Camera cam = Camera.main;
        Assert.Equal(-16, cam.transform.position.z, 3);
        // Moving the player 10 forward moves the camera's goal from z -16 to -6.
        Player.transform.position += new Vector3(0, 0, 10);
        Engine.Frame();
        // One frame later the camera lies strictly between -16 and -6, so it eases toward the goal
        // rather than jumping.
        Assert.InRange(cam.transform.position.z, -15.99f, -6.1f);
        Do("wait 2");
        Assert.Equal(-6, cam.transform.position.z, 1);
        // The player goes back to its start so the race that follows runs normally.
        Player.transform.position = Player.startPosition;

        Win();
        Camera cinematic = SC_CinematicCamera.instance.cam_cinematic;
        Assert.True(cinematic.enabled);
        // After a win the cinematic camera circles 10 units from the player. After collect it is
        // back at (0, 0, 10) within a second.
        Assert.Equal(10, (cinematic.transform.position - Player.transform.position).magnitude, 1);
        Do("collect", "wait 1");
        Assert.True((cinematic.transform.position - new Vector3(0, 0, 10)).magnitude < 0.01f);
        SC_CinematicCamera.instance.SetCamerasColor(Color.black);
        // One call sets the background of both cameras.
        Assert.Equal((0f, 0f), (cam.backgroundColor.r, cinematic.backgroundColor.r));
    }

    [Fact]
    public void A_random_pattern_is_any_child_of_the_parent_and_the_assets_are_created()
    {
        Launch();
        Transform easy = PatternManager.Instance.patterns.easy;
        // Fifty picks must all be children of the easy parent and, with three children under it,
        // must have hit each of them.
        Transform[] picks = Enumerable.Range(0, 50).Select(_ => PatternManager.Instance.GetRandomPatternInChildren(easy)).ToArray();
        Assert.All(picks, pick => Assert.Same(easy, pick.parent));
        Assert.Equal(3, picks.Distinct().Count());
        Assert.NotNull(ScriptableObject.CreateInstance<BuildingPattern>());
        Assert.NotNull(ScriptableObject.CreateInstance<CoinPatterns>());
        Assert.NotNull(ScriptableObject.CreateInstance<GripSettings>());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Spinning_coins_turn_each_frame_either_way(bool clockwise)
    {
        Launch();
        MovingCoins coins = Named("MovingCoins").GetComponent<MovingCoins>();
        // The private direction is set by reflection. One frame later forward y has fallen when
        // clockwise and risen otherwise.
        typeof(MovingCoins).GetField("_clockwise", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(coins, clockwise);
        float y = coins.transform.forward.y;
        Engine.Frame();
        Assert.Equal(clockwise, coins.transform.forward.y < y);
    }

    [Fact]
    public void Share_does_nothing()
    {
        Launch();
        // "share" must print nothing.
        Assert.Equal("", Do("share"));
    }
}
