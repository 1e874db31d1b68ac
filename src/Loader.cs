using UnityEngine;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using Ketchapp;

public class Loader : KetchappCallbackBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

    private void Start()
	{
		KetchappPromo.RequestKetchappPromo(SC_SaveManager.saveContainer.b_noads);
		if (SC_SaveManager.saveContainer.b_noads == true)
		{
			LoadGameScene();
		}
	}

    private static int _i_cross_promo_rate = 3;
    private static int i_cross_promo_count = _i_cross_promo_rate;

    private void LoadGameScene()
	{
		if (this.b_gameLoaded)
		{
			return;
		}
		this.b_gameLoaded = true;
		if (SC_SaveManager.saveContainer.b_gdpr_accepted)
		{
			GameAnalytics.Initialize();
			GameAnalytics.OnCommandCenterUpdatedEvent += MyOnCommandCenterUpdateFunction;
		}
		SC_AbTestingManager.SetUpAbTesting();
		Application.targetFrameRate = 60;
		SceneManager.LoadScene(1);
		SceneManager.LoadScene(2, LoadSceneMode.Additive);
		SceneManager.LoadScene(3, LoadSceneMode.Additive);
		SceneManager.LoadScene(4, LoadSceneMode.Additive);
    }

    public static void ShowCrossPromoSquare(Vector2 _position)
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        Debug.Log(">>> SHOW CROSS PROMO");
        if (SC_SaveManager.saveContainer.b_noads)
            return;

        if (b_squareFetched == false)
        {
            UIKetchappSquareManager.ShowSquare(_position, true);
        }
        else
        {
            if (i_cross_promo_count > 0)
            {
                UIKetchappSquareManager.ShowSquare(_position, true);
                i_cross_promo_count--;
            }
            else
            {
                UIKetchappSquareManager.ShowSquare(_position, true);
                i_cross_promo_count = _i_cross_promo_rate;
            }
        }
#endif
    }

    private static void MyOnCommandCenterUpdateFunction()
    {

        if (float.TryParse(GameAnalytics.GetCommandCenterValueAsString("inter_timer"), out float result))
        {
            Debug.Log(result);
            AdManager.f_interstitialTimerStartValue = result;
        }
    }

    public override void OnGDPRResult(KetchappPromo.OnGDPRResultArgs args)
	{
		Debug.Log("KetchappPromotionController > OnGDPRResult : Invoked. Accepted : " + args.HasBeenAccepted.ToString());
		SC_SaveManager.saveContainer.b_gdpr_accepted = args.HasBeenAccepted;
		SC_SaveManager.Save();
	}

	public override void OnPromotionLoadResult(KetchappPromo.OnPromotionResultArgs args)
	{
		Debug.Log("KetchappPromotionController > OnPromotionResult : Invoked. Result : " + args.PromotionResult.ToString());
		if (args.PromotionResult == KetchappPromo.OnPromotionResultArgs.PromotionResultEnum.OnPromotionResult_NoPromotion)
		{
			this.LoadGameScene();
			return;
		}
	}

	public override void OnPromotionClosed()
	{
		Debug.Log("KetchappPromotionController > OnPromotionClosed : Invoked.");
		this.LoadGameScene();
	}

    private static bool b_squareFetched = false;
    public override void OnSquareReady()
    {
        Debug.Log("UIKetchappSquareManager > OnSquareReady Invoked.");
        b_squareFetched = true;
    }

    public override void OnSDKErrorRaised(KetchappPromo.OnErrorRaisedArgs args)
	{
		Debug.Log("KetchappPromotionController > OnSDKErrorRaised : Invoked. Result : " + args.Message.ToString());
	}

    private bool b_gameLoaded;
}
