// Stand-in for the Ketchapp promotion and consent SDK: no promotion server is reached. A request
// answers on a later frame, to every KetchappCallbackBehaviour. Settings: KETCHAPP_GDPR=accept gives
// consent (anything else refuses it); KETCHAPP_PROMO=show shows a promotion, then closes it.
using System;
using UnityEngine;

namespace Ketchapp
{
    public class KetchappCallbackBehaviour : MonoBehaviour
    {
        public virtual void OnGDPRResult(KetchappPromo.OnGDPRResultArgs args) { }
        public virtual void OnPromotionLoadResult(KetchappPromo.OnPromotionResultArgs args) { }
        public virtual void OnPromotionClosed() { }
        public virtual void OnSquareReady() { }
        public virtual void OnSDKErrorRaised(KetchappPromo.OnErrorRaisedArgs args) { }
    }

    public static class KetchappPromo
    {
        public class OnGDPRResultArgs
        {
            public bool HasBeenAccepted { get; set; }
        }

        public class OnPromotionResultArgs
        {
            public enum PromotionResultEnum { OnPromotionResult_Promotion, OnPromotionResult_NoPromotion }

            public PromotionResultEnum PromotionResult { get; set; }
        }

        public class OnErrorRaisedArgs
        {
            public string Message { get; set; }
        }

        static void Answer(Action<KetchappCallbackBehaviour> callback)
        {
            foreach (KetchappCallbackBehaviour listener in UnityEngine.Object.FindObjectsOfType<KetchappCallbackBehaviour>())
                callback(listener);
        }

        public static void ShowGDPR()
        {
            Console.WriteLine("[Ketchapp] consent asked");
            Engine.NextFrame(() =>
            {
                bool accepted = Environment.GetEnvironmentVariable("KETCHAPP_GDPR") == "accept";
                Answer(l => l.OnGDPRResult(new OnGDPRResultArgs { HasBeenAccepted = accepted }));
            });
        }

        public static void RequestKetchappPromo(bool noAds)
        {
            ShowGDPR();
            if (noAds)
                return;
            bool show = Environment.GetEnvironmentVariable("KETCHAPP_PROMO") == "show";
            Engine.NextFrame(() =>
            {
                Console.WriteLine(show ? "[Ketchapp] promotion shown" : "[Ketchapp] no promotion");
                Answer(l => l.OnPromotionLoadResult(new OnPromotionResultArgs
                {
                    PromotionResult = show ? OnPromotionResultArgs.PromotionResultEnum.OnPromotionResult_Promotion
                        : OnPromotionResultArgs.PromotionResultEnum.OnPromotionResult_NoPromotion
                }));
                if (show)
                    Engine.NextFrame(() => Answer(l => l.OnPromotionClosed()));
                Answer(l => l.OnSquareReady());
            });
        }
    }

    public static class UIKetchappSquareManager
    {
        public static void ShowSquare(Vector2 position, bool show)
        {
            Console.WriteLine($"[Ketchapp] cross-promo square at {position}");
        }
    }
}
