/*
 * Drives the game's screen-space UI as a scene-wide singleton: the start, HUD, end, settings and
 * rating screens, the level progress bar, the coin counters, a timed double-coin boost and a
 * slow-motion tap-to-play tutorial. Other scripts reach it through Instance, which Awake sets.
 * They call ResetUI before each level, StartGame when play begins and DisplayEnd when the run
 * finishes. The end-screen animation that DisplayEnd starts is stopped by name in ResetUI and
 * ClickCollect. Each frame, Update compares the player's position with the level end to fill the
 * progress bar or, once past the end, to move the long-jump marker and grant coins. Shared
 * coroutines animate scale and alpha, several of them on real or unscaled time so they keep pace
 * while Time.timeScale is lowered.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ketchapp;

public class UIManager : MonoBehaviour {

    public static UIManager Instance { get; private set; }

    [field: Header("Ad Related")]
    [field: SerializeField]
    public DeathScreenReviveOrSkip DeathReviveSkip { get; private set; }
    [field: SerializeField]
    public StartScreenDoubleCoinGain StartDoubleGain { get; private set; }

    /// <summary>
    /// Length of the double-coin boost in seconds; 600 gives a "10:00" countdown. It is used for a
    /// new boost, for resuming a saved one in Start, and for resetting the timer text when a boost
    /// ends.
    /// </summary>
    float delayChrono = 600;

    #region MAIN_MENU_COMPONENTS

    [Header("Win / Lose Screens")]
    [SerializeField]
    private Transform startScreen;
    [SerializeField]
    private Transform endScreen;
    [SerializeField]
    private Text txt_end;
    [SerializeField]
    private Image img_end;
    [SerializeField]
    private Transform collectButton;
    [SerializeField]
    private Image btnDoubleCoin;
    [SerializeField]
    private Transform LogoWatchBtn;
    [SerializeField]
    private Text txtTimer;

    [Header("Win / Lose Colors")]
    [SerializeField]
    private WinLossColors winLossColors;

    [Header("Fade Effect")]
    [SerializeField]
    private Image overlayAlphaColor;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float flashDurationFadeIn = 0.03f;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float flashDurationFadeOut = 0.1f;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float flashDuration = 0.05f;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float levelFadeDurationIn = 0.09f;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float levelFadeDurationOut = 0.3f;
    [SerializeField]
    [Range(0.01f, 1f)]
    private float levelFadeDuration = 0.15f;

    [Header("HUD")]
    [SerializeField]
    private Transform t_HudScreen;
    [SerializeField]
    private Text txt_currentLevel;
    [SerializeField]
    private Text txt_nextLevel;
    [SerializeField]
    private Image LevelProgression;
    [SerializeField]
    private RectTransform DrapeauProgression;
    [SerializeField]
    private RectTransform StartPos;
    [SerializeField]
    private RectTransform EndPos;
    [SerializeField]
    private Sprite sprite_chunkDone;
    [SerializeField]
    private Sprite sprite_chunkNotDone;

    [Header("Coins HUD")]
    [SerializeField]
    private Transform coin_global_hud;
    [SerializeField]
    private Text txt_coincollected;
    [SerializeField]
    private Image Img_coincollected;
    [SerializeField]
    private Text txt_hud_coinsCount;
    [SerializeField]
    private RectTransform Img_hud_coinsCount;
    [SerializeField]
    private Text txt_coinMultiplyBtn;

    [Header("Tutorial")]
    [SerializeField]
    private TapToPlay _tapToPlay;
    [field: SerializeField]
    [field: Range(0.2f, 10f)]
    public float TutorialDuration { get; private set; } = 10f;
    [field: SerializeField]
    [field: Range(0.1f, 1)]
    public float TutorialTimeScale { get; private set; } = 0.1f;
    public bool TutorialPlayed { get; set; }
    public bool TutorialRunning { get; set; }
    private Vector3 playerPosition;
    private Vector3 endLevel;
    private float startPlayerPos;
    public Coroutine TutorialCoroutine;
    public bool TutorialCouldPlay { get; set; }

    [Header("General")]
    public AnimationCurve animationPop;
    public AnimationCurve animationFade;

    //END SCREEN

    [Header("End Screen Animations")]
    [SerializeField]
    private Transform t_placement;
    [SerializeField]
    private Transform t_jump;
    [SerializeField]
    private Transform t_coins;
    [SerializeField]
    private Transform t_share;
    [SerializeField]
    private Transform t_placementInitial;
    [SerializeField]
    private Transform t_jumpInitial;
    [SerializeField]
    private Transform t_coinsInitial;
    [SerializeField]
    private Transform t_shareInitial;
    private Vector3 destinationPositionPlacement;
    private Vector3 destinationPositionJump;
    private Vector3 destinationPositionCoins;
    private Vector3 destinationPositionShare;
    [SerializeField]
    [Range(0.1f, 4f)]
    private float speedMoveUiElementBig = 1f;
    [SerializeField]
    private AnimationCurve curveMoveUiElementBig;
    [SerializeField]
    [Range(0.1f, 4f)]
    private float speedMoveUiElementSmall = 1f;
    [SerializeField]
    private AnimationCurve curveMoveUiElementSmall;
    [SerializeField]
    private Transform LogoInstagram;
    [SerializeField]
    private Transform LogoFacebook;
    [SerializeField]
    private Transform btnMultiply;
    

    [Header("Parameters")]
    [SerializeField]
    private Transform parametersScreens;
    [SerializeField]
    private Toggle toggleSound;
    [SerializeField]
    private Toggle toggleVibration;
    [SerializeField]
    private GameObject go_removeAdsButton;
    [SerializeField]
    private GameObject go_restorePurchaseButton;
    [SerializeField]
    private GameObject go_privacyPolicyButton;

    //private
    private bool leftAppFacebook = false, leftAppInstagram = false;

    [Header("RateTheGame")]
    [SerializeField]
    private Transform PopUpNotationScreen;

    [Header("WheelOfFortune")]

    public GameObject whellOfFortuneScreen;

    [Header("other")]
    public GameObject go_recordLine, go_cur_long_jump;
    public CoinFollow coin_follow;
    public RectTransform rect_crossPromoSquare;
    public Text txt_RaceStartScreen;
    public Text txt_WheelCountStartScreen;
    private Coroutine wheelCountCoroutine;

    /// <summary>
    /// Records which 100-unit distance buckets past the level end have already paid their coin
    /// bonus, so each bucket pays once per run. StartGame clears it.
    /// </summary>
    private Dictionary<int, bool> dic_coins_jump_rewards;

    //double coin

    public bool isDouble { get; private set; }

    /// <summary>
    /// Set false by DisplayEnd so that Update stops re-showing the current long-jump marker once
    /// the end screen is up. ResetUI sets it true again.
    /// </summary>
    private bool canDisplayCurrentLongJumpValue = true;
    #endregion

    #region Events

    public event Action OnClickCollect;

    #endregion

    void Awake () {
        // Set in Awake so the instance exists before any other object's Start or Update reads it.
        Instance = this;
    }

    //Appelé au démarrage.
    void Start()
    {
        // The HUD stays hidden until StartGame, while the coin HUD is shown on the menu.
        ShowHudScreen(false);
        toggleSound.isOn = SC_SaveManager.saveContainer.b_soundsOn;
        toggleVibration.isOn = SC_SaveManager.saveContainer.b_vibrationsOn;
        if (toggleSound.isOn)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }

        ToggleCoinsHUD(true);

        //Tutorial

        TutorialPlayed = false;
        TutorialRunning = false;
        TutorialCouldPlay = true;
        // Every OnCouldDie event from the character triggers a short white screen flash; the pause
        // argument is ignored.
        MainCharacter.Instance.OnCouldDie += (MainCharacter.PossiblePause pause) => WhiteDeathFlash();

        dic_coins_jump_rewards = new Dictionary<int, bool>();
        DateTime chrono;
        // Resumes a double-coin boost that was still running when the app last closed. The saved
        // date is written with DateTime.Now.ToString() and parsed with the current culture.
        // Example: a boost saved 150 s ago leaves 600 - 150 = 450 s, which resumes as "07:30". If
        // parsing fails or 600 s have passed, the boost stays off.
        if (DateTime.TryParse(SC_SaveManager.saveContainer.s_date_double_coin, out chrono))
        {
            if ((DateTime.Now-chrono).TotalSeconds < delayChrono)
            {
                OnclickDoubleCoin(false, delayChrono - (float)((DateTime.Now - chrono).TotalSeconds));
            }
        }

        CheckIfNoAdsBuyed();
        go_privacyPolicyButton.SetActive(false);
        go_restorePurchaseButton.SetActive(false);
    }

    public void CheckIfNoAdsBuyed()
    {
        if(SC_SaveManager.saveContainer.b_noads)
        {
            go_removeAdsButton.SetActive(false);
        }
    }

    //Appelé à chaque image.
    void Update()
    {
        // Both positions are read every frame, so MainCharacter.Instance and EndLevel.Instance
        // must exist for as long as this component updates.
        playerPosition = MainCharacter.Instance.transform.position;
        endLevel = EndLevel.Instance.transform.position;

        if (playerPosition.z < endLevel.z)
        {
            // Progress is the fraction of the distance from the run's start z to the level-end z,
            // and Mathf.Lerp clamps it to 0..1. Example: start 0, end 500, player at 125 gives a
            // fill of 0.25. The flag icon is placed at the same fraction between StartPos and
            // EndPos.
            LevelProgression.fillAmount = Mathf.Lerp(0, 1, (playerPosition.z - startPlayerPos) / (endLevel.z - startPlayerPos));
            DrapeauProgression.transform.position = Vector3.Lerp(StartPos.position, EndPos.position, LevelProgression.fillAmount);
        }
        else
        {
            // This branch runs once the player is past the level end, for example in the final
            // jump. It places the current-jump marker at the player's x and z at the same fixed
            // height as the record line.
            if(!go_cur_long_jump.activeSelf && canDisplayCurrentLongJumpValue)
            {
                go_cur_long_jump.SetActive(true);
            }

            go_cur_long_jump.transform.position = new Vector3(MainCharacter.Instance.transform.position.x, -19.5f, MainCharacter.Instance.transform.position.z);

            // The distance label appears only once the jump beyond the level end exceeds the saved
            // record i_LongJump.
            if(MainCharacter.Instance.transform.position.z - EndLevel.Instance.transform.position.z > SC_SaveManager.saveContainer.i_LongJump)
            {
                go_cur_long_jump.GetComponentInChildren<Text>().enabled = true;
            }

            // The cast applies to z before the integer division, so z = 1050.7 falls in bucket
            // 1050 / 100 = 10. The first frame in each new bucket plays the coin animation and
            // adds 50 coins; later frames in the same bucket find the key and skip.
            if(!dic_coins_jump_rewards.ContainsKey((int)MainCharacter.Instance.transform.position.z / 100))
            {
                dic_coins_jump_rewards[(int)MainCharacter.Instance.transform.position.z / 100] = true;
                coin_follow.PlayAnimationLongJump(50);
                GameManager.Instance.AddCoinsCustom(50);
            }
        }
        
    }

    #region Start Screen

    //Affiche ou masque le StartScreen.
    public void ShowStartScreen(bool _b)
    {
        startScreen.gameObject.SetActive(_b);
        if(_b)
        {
            // Refreshes the shop's notification icon and the level label each time the start
            // screen opens.
            SC_ShopScreen.Instance.UpdateNotificationIcon();

            txt_RaceStartScreen.text = SC_LanguageManager.GetText(50) + " " + SC_SaveManager.saveContainer.i_levels;

            // Stops a wheel-count coroutine that may still be running, so repeated openings do not
            // leave two of them writing the same label.
            if (wheelCountCoroutine != null)
                StopCoroutine(wheelCountCoroutine);
            wheelCountCoroutine = StartCoroutine(ChangeWheelCountWithDelay(0.5f, txt_WheelCountStartScreen));
        }
    }

    /// <summary>
    /// Hides the wheel-progress badge, waits half a second, then pops it back in and writes the new
    /// count.
    /// </summary>
    IEnumerator ChangeWheelCountWithDelay(float _f_delay, Text _txt)
    {
        txt_WheelCountStartScreen.transform.parent.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        // The count wraps every four levels. Example: i_levels = 6 gives "2/4", and i_levels = 8
        // gives "0/4".
        string _s_new = ((SC_SaveManager.saveContainer.i_levels % 4)) + "/4";
        if(_s_new != txt_WheelCountStartScreen.text || !txt_WheelCountStartScreen.transform.parent.gameObject.activeSelf)
        {
            // The parent was hidden above, so this pop also makes it visible again. The new count
            // is written _f_delay seconds after the pop starts.
            StartCoroutine(ObjectPop(0.5f, txt_WheelCountStartScreen.transform.parent));
        }

        yield return new WaitForSeconds(_f_delay);
        _txt.text = _s_new;
    }

    public void OnClickPlayButtonSound()
    {
        SC_SoundManager.PlaySoundEffect("button", 0.5f);
    }
    #endregion

    #region Hud Screen

    //Affiche ou masque le HudScreen.
    public void ShowHudScreen(bool _b)
    {
        t_HudScreen.gameObject.SetActive(_b);
    }
    #endregion

    #region End Screen

    //Affiche ou masque le EndScreen.
    public void ShowEndScreen(bool _b)
    {
        endScreen.gameObject.SetActive(_b);
    }

    #endregion

    #region Share

    #region Social Manager

    /// <summary>
    /// Stops either social coroutine before starting this one, so only one fallback check runs at a
    /// time. The string form of StartCoroutine is required here, because StopCoroutine by name
    /// stops only coroutines that were started by name.
    /// </summary>
    public void OnclickOpenFacebookPage()
    {
        StopCoroutine("OpenFacebookPage");
        StopCoroutine("OpenInstagramPage");
        StartCoroutine("OpenFacebookPage");

    }
    /// <summary>
    /// Tries the native app link first. If no application pause is seen within one second of game
    /// time, the flag stays false and the web page is opened instead.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        leftAppFacebook = false;
        Application.OpenURL("fb://profile/000000000000000");
        yield return new WaitForSeconds(1);
        if (leftAppFacebook)
        {
            leftAppFacebook = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/examplestudio");
        }
    }

    /// <summary>
    /// Mirrors the Facebook handler: it cancels both pending checks before starting the Instagram
    /// one.
    /// </summary>
    public void OnclickOpenInstagramPage()
    {
        StopCoroutine("OpenFacebookPage");
        StopCoroutine("OpenInstagramPage");
        StartCoroutine("OpenInstagramPage");

    }
    /// <summary>
    /// Same pattern as OpenFacebookPage: tries the app link, and if the app did not pause within
    /// one second, opens the web profile instead.
    /// </summary>
    IEnumerator OpenInstagramPage()
    {
        leftAppInstagram = false;
        Application.OpenURL("instagram://user?username=examplestudio");
        yield return new WaitForSeconds(1);
        if (leftAppInstagram)
        {
            leftAppInstagram = false;
        }
        else
        {
            Application.OpenURL("https://www.instagram.com/examplestudio/");
        }

    }

    /// <summary>
    /// Unity calls this when the application pauses, which happens when an external app takes
    /// focus. Both flags are set so that a pending social-link check knows the app link worked and
    /// skips its web fallback.
    /// </summary>
    void OnApplicationPause()
    {
        leftAppFacebook = true;
        leftAppInstagram = true;
    }

    #endregion

    #endregion

    #region Parameters

    public void DisplayParameters(bool _display)
    {
        parametersScreens.gameObject.SetActive(_display);

    }

    public void EnableVibration(bool _b)
    {
        // Only the stored setting is changed here; ClickCollect reads this flag before each haptic
        // call.
        SC_SaveManager.saveContainer.b_vibrationsOn = _b;
        SC_SaveManager.Save();
    }

    public void EnableSound(bool _b)
    {
        SC_SaveManager.saveContainer.b_soundsOn = _b;
        // Sound is turned on or off through the global listener volume, 1 or 0, which affects
        // every audio source. Start applies the same mapping from the saved value.
        if (_b)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
        SC_SaveManager.Save();
    }

    public void OpenRateTheGame()
    {
        // Opens the store listing through the market URL scheme and then closes the rating pop-up.
        Application.OpenURL("market://details?id=com.examplestudio.cableswing2");
        DisplayPopupNotation(false);
    }

    public void DisplayPopupNotation(bool _b)
    {
        PopUpNotationScreen.gameObject.SetActive(_b);
    }

    #endregion

    #region In Game

    //Commence le niveau.

    public void StartGame()
    {
        // Switches from the menu to gameplay: the HUD and cinematic camera start, the start screen
        // and coin HUD hide, and the AI begins.
        ShowHudScreen(true);
        ToggleCoinsHUD(false);
        MainCharacter.Instance.SetModeRun(false);
        AI.StartAll();
        // Re-allows the tutorial after ResetUI blocked it, so StartTapToPlay can run only between
        // StartGame and the next ResetUI.
        TutorialCouldPlay = true;
        ShowStartScreen(false);
        coin_global_hud.gameObject.SetActive(false);
        SC_CinematicCamera.instance.StartCinematic();

        // Progression-start analytics are sent only if the saved GDPR consent flag is set, once
        // for the game and once for the current level.
        if(SC_SaveManager.saveContainer.b_gdpr_accepted)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game");
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level" + SC_SaveManager.saveContainer.i_levels);
        }

        // Clears the per-run distance buckets so the long-jump coin bonus can be earned again in
        // this run.
        dic_coins_jump_rewards.Clear();
        AdManager.b_IsInGame = true;
    }

    public void StartTapToPlay()
    {
        // Does nothing unless TutorialCouldPlay is set. Otherwise it slows the game to
        // TutorialTimeScale (0.1 by default) and keeps the coroutine handle so StopTapToPlay can
        // end it.
        if (!TutorialCouldPlay)
            return;

        Time.timeScale = TutorialTimeScale;
        TutorialRunning = true;
        _tapToPlay.ToggleOn();
        TutorialCoroutine = StartCoroutine(MainCharacter.Instance.WaitTapToPlay());
    }

    /// <summary>
    /// With _b_is_new the boost is new: its start time is saved and it runs for the full
    /// delayChrono. Otherwise it resumes from Start with the given remaining seconds. Either way
    /// the button is disabled, greyed and stripped of its watch logo while isDouble is true.
    /// </summary>
    public void OnclickDoubleCoin(bool _b_is_new, float _f_duration = 0)
    {
        if(_b_is_new)
        {
            SC_SaveManager.saveContainer.s_date_double_coin = DateTime.Now.ToString();
            SC_SaveManager.Save();
        }
        btnDoubleCoin.GetComponent<Button>().enabled = false;
        isDouble = true;
        LogoWatchBtn.gameObject.SetActive(false);
        btnDoubleCoin.color = new Color(0.4f, 0.4f, 0.4f);

        if(_b_is_new)
        {
            StartCoroutine(ChronoDoubleCoin(delayChrono));
        }
        else
        {
            StartCoroutine(ChronoDoubleCoin(_f_duration));
        }
    }

    public void OnclickShowPrivacySettings()
    {
        KetchappPromo.ShowGDPR();
    }

    /// <summary>
    /// The countdown uses unscaled time, so the tutorial's slow motion does not stretch it.
    /// Example: timer = 125.4 shows "02:05". When the time runs out, the button colour, logo, full
    /// "10:00" label and click handling are restored and isDouble is cleared.
    /// </summary>
    IEnumerator ChronoDoubleCoin(float _duration)
    {
        float startTime = Time.unscaledTime;
        float timer = _duration;
        while (Time.unscaledTime < startTime + _duration)
        {
            timer -= Time.unscaledDeltaTime;

            string minutes = Mathf.Floor(timer / 60).ToString("00");
            string secondes = Mathf.Floor(timer % 60).ToString("00");
            txtTimer.text = minutes + ":" + secondes;

            yield return null;
        }

        btnDoubleCoin.color = new Color(251 / 255f, 176 / 255f, 59 / 255f);
        LogoWatchBtn.gameObject.SetActive(true);
        txtTimer.text = Mathf.Floor(delayChrono / 60).ToString("00") + ":" + Mathf.Floor(delayChrono % 60).ToString("00");
        isDouble = false;
        btnDoubleCoin.GetComponent<Button>().enabled = true;
    }

    public void StopTapToPlay()
    {
        // TutorialCoroutine is never reset to null, so once a tutorial has started, later calls
        // also stop the handle and toggle the prompt off. The time scale is restored to 1 in every
        // case.
        if (TutorialCoroutine != null)
        {
            StopCoroutine(TutorialCoroutine);
            _tapToPlay.ToggleOff();
            TutorialPlayed = true;
        }
        TutorialRunning = false;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Returns the UI to its pre-level state: all pop-ups and end-screen buttons are hidden,
    /// counters and level labels are set, and the start screen is shown. TutorialCouldPlay is
    /// cleared before StopTapToPlay, so no tutorial can start until StartGame.
    /// </summary>
    public void ResetUI(int currentLevel, int currentCoins, int collectedCoins)
    {
        PopUpNotationScreen.gameObject.SetActive(false);
        parametersScreens.gameObject.SetActive(false);
        btnMultiply.gameObject.SetActive(false);
        LogoFacebook.gameObject.SetActive(false);
        LogoInstagram.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(false);
        endScreen.gameObject.SetActive(false);
        UpdateProgression(currentLevel);
        LevelProgression.fillAmount = 0;
        startPlayerPos = MainCharacter.Instance.startPosition.z;
        UpdateCoinsHud(currentCoins);
        UpdateCollectedCoinsHud(collectedCoins);
        TutorialCouldPlay = false;
        StopTapToPlay();
        // The name-based stop matches DisplayEnd starting this coroutine by name.
        StopCoroutine("DisplayEnding");
        ShowStartScreen(true);

        // Places the record line i_LongJump units beyond the level end, at the same fixed height
        // the current-jump marker uses in Update, and labels it with that distance.
        go_recordLine.transform.position = new Vector3(EndLevel.Instance.transform.position.x, -19.5f, EndLevel.Instance.transform.position.z + SC_SaveManager.saveContainer.i_LongJump);

        go_recordLine.GetComponentInChildren<Text>().text = SC_SaveManager.saveContainer.i_LongJump.ToString();

        go_recordLine.SetActive(true);

        go_cur_long_jump.GetComponentInChildren<Text>().enabled = false;
        go_cur_long_jump.SetActive(false);

        canDisplayCurrentLongJumpValue = true;
    }

    public void ToggleCoinsHUD(bool on) {
        coin_global_hud.gameObject.SetActive(on);
    }

    #endregion

    public void OnClickShare()
    {

    }

    #region Game End

    /// <summary>
    /// Flash timing comes from the three flash fields, and no callback is passed.
    /// </summary>
    private void WhiteDeathFlash()
    {
        StartCoroutine(FadeAndOptionalInvoke(Color.white, flashDurationFadeIn, flashDurationFadeOut, flashDuration));
    }

    /// <summary>
    /// The callback runs while the screen is fully black, so whatever it changes is hidden behind
    /// the fade.
    /// </summary>
    public void LevelBlackFade(Action call)
    {
        StartCoroutine(FadeAndOptionalInvoke(Color.black, levelFadeDurationIn, levelFadeDurationOut, levelFadeDuration, call));
    }

    /// <summary>
    /// Fades the overlay from alpha 0 to 1 over fadeIn, runs toInvoke, holds for length in real
    /// seconds, then fades back to 0 over fadeOut and hides the overlay. The fade phases follow
    /// Time.timeSinceLevelLoad, which is scaled game time, while the hold is unscaled. Alpha is set
    /// exactly at each end because the last loop frame may stop short of it.
    /// </summary>
    private IEnumerator FadeAndOptionalInvoke(Color color, float fadeIn, float fadeOut, float length, Action toInvoke = null)
    {
        overlayAlphaColor.gameObject.SetActive(true);
        float startTime = Time.timeSinceLevelLoad;
        float duration = fadeIn;

        while (Time.timeSinceLevelLoad <= startTime + duration)
        {
            color.a = Mathf.Lerp(0,1, (Time.timeSinceLevelLoad - startTime) / duration);
            overlayAlphaColor.color = color;
            yield return null;
        }
        color.a = 1;
        overlayAlphaColor.color = color;
        toInvoke?.Invoke();
        yield return new WaitForSecondsRealtime(length);
        startTime = Time.timeSinceLevelLoad;
        duration = fadeOut;
        while (Time.timeSinceLevelLoad <= startTime + duration)
        {
            color.a = Mathf.Lerp(1, 0, (Time.timeSinceLevelLoad - startTime) / duration);
            overlayAlphaColor.color = color;
            yield return null;
        }
        color.a = 0;
        overlayAlphaColor.color = color;
        overlayAlphaColor.gameObject.SetActive(false);
    }

    public void DisplayEnd(SC_DailyMission.e_statecalled _state_called)
    {
        // Places other than first use the ranking's own string; first place uses localised text
        // 47.
        if(Rankings.Instance.playerRanking != 1)
        {
            txt_end.text = Rankings.Instance.GetPlayerRankingString() + " PLACE";
        }
        else
        {
            txt_end.text = SC_LanguageManager.GetText(47) + " PLACE";
        }
        Text _txt = collectButton.GetComponentInChildren<Text>();

        if (GameManager.Instance.gameWon)
        {
            img_end.sprite = winLossColors.winColor;
            _txt.text = SC_LanguageManager.GetText(15);
        }
        else
        {
            img_end.sprite = winLossColors.lossColor;
            _txt.text = SC_LanguageManager.GetText(14);
        }

        // Shows the end screen and coin HUD and hides both long-jump markers.
        // canDisplayCurrentLongJumpValue stops Update from showing the current marker again.
        endScreen.gameObject.SetActive(true);
        coin_global_hud.gameObject.SetActive(true);
        go_recordLine.SetActive(false);
        canDisplayCurrentLongJumpValue = false;
        go_cur_long_jump.SetActive(false);
        // Started by name so ResetUI and ClickCollect can stop it by name.
        StartCoroutine("DisplayEnding", _state_called);

        if(SC_SaveManager.saveContainer.b_gdpr_accepted)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", GameManager.Instance.gameWon ? 1 : 0);
        }
    }

    /// <summary>
    /// Reads each panel's layout position as its target, moves the panels to their initial anchors,
    /// and slides the placement panel in first. The jump and coins panels follow, growing back from
    /// one fifth of their height. Each loop advances its timer by deltaTime × speed, so it lasts 1
    /// / speed seconds; speed 2 gives 0.5 s. Each panel is snapped to its exact target afterwards.
    /// </summary>
    IEnumerator DisplayEnding(SC_DailyMission.e_statecalled _state_called)
    {
        destinationPositionPlacement = t_placement.position;
        destinationPositionJump = t_jump.position;
        destinationPositionCoins = t_coins.position;
        destinationPositionShare = t_share.position;

        t_placement.position = t_placementInitial.position;
        t_jump.position = t_jumpInitial.position;
        t_coins.position = t_coinsInitial.position;
        t_share.position = t_shareInitial.position;
        t_jump.gameObject.SetActive(false);
        t_coins.gameObject.SetActive(false);
        t_share.gameObject.SetActive(false);

        float yScaleChanger = 5f;
        Vector3 scalingGoalJumpSmall = new Vector3(t_jump.localScale.x, t_jump.localScale.y / yScaleChanger, t_jump.localScale.z);
        Vector3 scalingGoalCoinsSmall = new Vector3(t_coins.localScale.x, t_coins.localScale.y / yScaleChanger, t_coins.localScale.z);
        t_jump.localScale = scalingGoalJumpSmall;
        t_coins.localScale = scalingGoalCoinsSmall;

        float _f_pos_ratio = 0;
        float _f_timer = 0;
        while (_f_timer < 1)
        {
            _f_timer += Time.deltaTime * speedMoveUiElementBig;
            _f_pos_ratio = curveMoveUiElementBig.Evaluate(_f_timer);
            t_placement.position = Vector3.Lerp(t_placementInitial.position, destinationPositionPlacement, _f_pos_ratio);
            yield return null;
        }
        t_placement.position = destinationPositionPlacement;

        // The jump panel is shown only when called on a win or a loss. The coins panel is always
        // shown.
        if(_state_called == SC_DailyMission.e_statecalled.onWin || _state_called == SC_DailyMission.e_statecalled.onLoss)
        {
            t_jump.gameObject.SetActive(true);
        }

        t_coins.gameObject.SetActive(true);
        // Built from the squashed scales, so multiplying by 5 restores the original height.
        // Example: y = 1 is squashed to 0.2 and grows back to 1.
        Vector3 scalingGoalJumpBig = new Vector3(t_jump.localScale.x, t_jump.localScale.y * yScaleChanger, t_jump.localScale.z);
        Vector3 scalingGoalCoinsBig = new Vector3(t_coins.localScale.x, t_coins.localScale.y * yScaleChanger, t_coins.localScale.z);

        _f_pos_ratio = 0;
        _f_timer = 0;
        while (_f_timer < 1)
        {
            _f_timer += Time.deltaTime * speedMoveUiElementSmall;
            _f_pos_ratio = curveMoveUiElementSmall.Evaluate(_f_timer);
            t_jump.position = Vector3.Lerp(t_jumpInitial.position, destinationPositionJump, _f_pos_ratio);
            t_coins.position = Vector3.Lerp(t_coinsInitial.position, destinationPositionCoins, _f_pos_ratio);
            t_jump.localScale = Vector3.Lerp(scalingGoalJumpSmall, scalingGoalJumpBig, _f_pos_ratio);
            t_coins.localScale = Vector3.Lerp(scalingGoalCoinsSmall, scalingGoalCoinsBig, _f_pos_ratio);
            yield return null;
        }
        t_jump.position = destinationPositionJump;
        t_coins.position = destinationPositionCoins;
        t_jump.localScale = scalingGoalJumpBig;
        t_coins.localScale = scalingGoalCoinsBig;

        // Parses the collected-coin label, so that label must hold a plain integer, as
        // UpdateCollectedCoinsHud writes it. Example: "120" with a multiplier of 3 shows 360.
        txt_coinMultiplyBtn.text = (long.Parse(txt_coincollected.text) * MultiplyCoinEarn.Multiplier).ToString();

        Loader.ShowCrossPromoSquare(rect_crossPromoSquare.position);

        // The collect button pops in first, and the multiply button only after its pop finishes.
        yield return StartCoroutine(ObjectPop(0.3f, collectButton));
        yield return StartCoroutine(ObjectPop(0.3f, btnMultiply));
    }

    public void ClickCollect()
    {
        // Notifies OnClickCollect listeners, then stops the end animation and hides the end-screen
        // buttons. Haptics play only if vibration is enabled.
        CoinAnimation.LaunchCoinAnimation();
        if (OnClickCollect != null)
        {
            OnClickCollect();
        }
        StopCoroutine("DisplayEnding");
        collectButton.gameObject.SetActive(false);
        LogoFacebook.gameObject.SetActive(false);
        LogoInstagram.gameObject.SetActive(false);
        btnMultiply.gameObject.SetActive(false);
        if (SC_SaveManager.saveContainer.b_vibrationsOn)
        {
            MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.Failure, false);
        }
    }

    #endregion

    #region Progression

    void UpdateProgression(int currentLevel)
    {
        txt_currentLevel.text = currentLevel.ToString();
        txt_nextLevel.text = (currentLevel + 1).ToString();
    }

    #endregion

    #region CoinsHud

    public void UpdateCoinsHud(int coinCount)
    {
        // Compacts large counts. Examples: 999 shows "999", 1234 shows "1.23K", 123456 shows
        // "123.5K", and 2500000 shows "2.5M". Negative counts take the first branch. The decimal
        // separator follows the current culture.
        if(coinCount < 1000)
        {
            txt_hud_coinsCount.text = coinCount.ToString();
        }
        else if (coinCount > 999 && coinCount < 100000)
        {
            txt_hud_coinsCount.text = ((double)coinCount / 1000).ToString("0.##K");
        }
        else if(coinCount > 99999 && coinCount < 1000000)
        {
            txt_hud_coinsCount.text = ((double)coinCount / 1000).ToString("0.#K");
        }
        else if(coinCount > 999999)
        {
            txt_hud_coinsCount.text = ((double)coinCount / 1000000).ToString("0.##M");
        }
    }

    /// <summary>
    /// With current set, the label shows GameManager's running total and coinCount is ignored.
    /// </summary>
    public void UpdateCollectedCoinsHud(int coinCount = 0, bool current = false)
    {
        if (current)
        {
            txt_coincollected.text = GameManager.Instance.collectedCoins.ToString();
        }
        else
        {
            txt_coincollected.text = coinCount.ToString();
        }
    }

    public RectTransform GetCoinsCountImg()
    {
        return Img_hud_coinsCount;
    }

    /// <summary>
    /// Keeps the text fully opaque until startTimeToLow, then sets alpha along the 1-to-0 line over
    /// the whole animDuration. Example: with animDuration 2 and startTimeToLow 1, the fade starts
    /// at alpha 0.5.
    /// </summary>
    IEnumerator LowerOpacity(Text text, float animDuration, float startTimeToLow)
    {
        float elapsedTime = 0f;
        while (elapsedTime <= animDuration)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= startTimeToLow)
            {
                float newAlpha = Mathf.Lerp(1f, 0f, elapsedTime / animDuration);
                text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
            }
            yield return null;
        }
    }

    #endregion

    #region Animation
    /// <summary>
    /// Activates the object and scales it uniformly by the pop curve, sampled over 0..1 of duration
    /// in real time. It then forces scale 1, whatever value the curve ends on.
    /// </summary>
    public IEnumerator ObjectPop(float duration, Transform _t_Object)
    {
        _t_Object.gameObject.SetActive(true);
        float StartTime = Time.realtimeSinceStartup;
        float scale = 0;
        while (Time.realtimeSinceStartup <= StartTime + duration)
        {
            scale = animationPop.Evaluate((Time.realtimeSinceStartup - StartTime) / duration);
            _t_Object.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
        _t_Object.localScale = Vector3.one;
    }
    /// <summary>
    /// Pulses the scale between minValue and maxValue times the starting scale at speed units per
    /// unscaled second, until keyToStop.key turns true. Example: starting at 1 with 0.9 and 1.1,
    /// the scale bounces between those values. On stop it keeps moving toward the starting scale,
    /// then snaps to it and ends.
    /// </summary>
    public IEnumerator BumpyPermanent(float delay, float minValue, float maxValue, float speed, bool goingUpFirst, MyKey keyToStop, Transform _t_Object)
    {
        if (delay > 0)
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        Vector3 initialScale = _t_Object.localScale;
        Vector3 maxScale = initialScale * maxValue;
        Vector3 minScale = initialScale * minValue;
        bool goingUp = goingUpFirst;
        bool askedToStop = false;
        while (true)
        {
            Vector3 scale = _t_Object.localScale;
            if (keyToStop.key || askedToStop)
            {
                // Only on the first stop frame is the direction chosen toward the starting scale.
                // askedToStop keeps the coroutine in this branch even if the key is cleared later.
                if (!askedToStop)
                {
                    if (scale.x > initialScale.x)
                    {
                        goingUp = false;
                    }
                    else if (scale.x < initialScale.x)
                    {
                        goingUp = true;
                    }
                }
                askedToStop = true;
                if (goingUp && scale.x < initialScale.x)
                {
                    scale += Vector3.one * Time.unscaledDeltaTime * speed;
                }
                else if (!goingUp && scale.x > initialScale.x)
                {
                    scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                }
                else
                {
                    scale = initialScale;
                    _t_Object.localScale = scale;
                    Debug.Log("BREAKING FROM COROUTINE (BUMPY)");
                    break;
                }
            }
            else if (goingUp)
            {
                if (scale.x >= maxScale.x)
                {
                    goingUp = false;
                    scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                }
                else
                {
                    scale += Vector3.one * Time.unscaledDeltaTime * speed;
                }
            }
            else
            {
                if (scale.x <= minScale.x)
                {
                    goingUp = true;
                    scale += Vector3.one * Time.unscaledDeltaTime * speed;
                }
                else
                {
                    scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                }
            }
            _t_Object.localScale = scale;
            yield return null;
        }
    }

    /// <summary>
    /// Hides the object and clears its CanvasRenderer alpha before the delay, so it cannot show at
    /// full opacity when reactivated. It then fades in along animationFade in real time and ends at
    /// alpha 1. The object needs a CanvasRenderer.
    /// </summary>
    public IEnumerator ObjectEnableAndFadeIn(float delay, float duration, Transform _t_Object)
    {
        _t_Object.gameObject.SetActive(false);
        CanvasRenderer cR = _t_Object.GetComponent<CanvasRenderer>();
        cR.SetAlpha(0);
        yield return new WaitForSecondsRealtime(delay);
        _t_Object.gameObject.SetActive(true);
        float StartTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= StartTime + duration)
        {
            cR.SetAlpha(animationFade.Evaluate((Time.realtimeSinceStartup - StartTime) / duration));
            yield return null;
        }
        cR.SetAlpha(1);
    }

    #endregion

    /// <summary>
    /// A class rather than a bool, so a caller can hold the same instance passed to BumpyPermanent
    /// and stop the running coroutine by setting key to true.
    /// </summary>
    public class MyKey
    {
        public bool key;
        public MyKey(bool someKey = false)
        {
            key = someKey;
        }
    }

}
