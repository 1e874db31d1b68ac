/*
 * Handles one rewarded-ad request at a time. A caller passes the action to run after a finished ad
 * and the action to run otherwise. The request is forwarded to whoever subscribed to startAd.
 * AdManager's over and cancel events come back through Success or Failure, which run the stored
 * action and clear the busy flag.
 */
using System;
using UnityEngine;

public class AdActionManager : MonoBehaviour
{
    bool alreadyAskedForAd;

    public static AdActionManager Instance { get; private set; }

    public event Action startAd;
    public event Action plannedAction;
    public event Action plannedCancel;
    
    void Awake()
    {
        Instance = this;
    }
    
    void Start()
    {
        // This relies on AdManager's Awake having set Instance, since every Awake runs before any
        // Start.
        AdManager.Instance.AdOverEvent += Success;
        AdManager.Instance.AdCancelEvent += Failure;
    }

    public void AskForAd(Action planned, Action cancel)
    {
        // Only one request at a time; later calls are dropped until Success, Failure or a request
        // cancelled below clears the flag.
        if (alreadyAskedForAd)
            return;
        
        alreadyAskedForAd = true;

        // With no planned action or no startAd subscriber, the cancel action runs at once, so the
        // caller is not left waiting.
        if (planned == null || startAd == null)
        {      
            if(planned == null)
                Debug.LogError("Missing action to be done after ad");
            else if (startAd == null)
                Debug.LogWarning("AdManager not subscribed to ad requests");
        
            cancel?.Invoke();
            ResetState();

            return;
        }

        plannedAction = planned;
        plannedCancel = cancel;
        startAd?.Invoke();
    }

    void Success()
    {
        plannedAction?.Invoke();
        ResetState();
    }

    void Failure()
    {
        plannedCancel?.Invoke();
        ResetState();
    }

    void ResetState()
    {
        alreadyAskedForAd = false;
    }
}
