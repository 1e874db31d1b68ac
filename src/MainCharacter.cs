/*
 * Drives the player's racer on top of the shared racer motion. In the static animation mode,
 * Update pins the character to a target's position plus an offset. A real-time wait turns a tap
 * into the jump. A bounce can vibrate, and death is reported to OnCouldDie listeners. A ring boost
 * also passes its duration to GameManager.SpeedBoost, which hands it to the follow camera.
 */
using System;
using System.Collections;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class MainCharacter : Racer
{
    public static MainCharacter Instance { get; private set; }

    /// <summary>
    /// Handed to OnCouldDie listeners.
    /// </summary>
    public class PossiblePause
    {
    }

    public event Action<PossiblePause> OnCouldDie;

    public bool isLooping;

    private Transform animTarget;
    private Vector3 animOffset;
    private Quaternion animRotation;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void Update()
    {
        if (mode == Mode.AnimStatic)
        {
            // Pinning runs before base.Update, whose branches ignore AnimStatic, so only the
            // target moves the character until another mode is set.
            transform.position = animTarget.position + animOffset;
            transform.rotation = animTarget.rotation * animRotation;
        }
        base.Update();
    }

    /// <summary>
    /// Waits in real time for a tap, at most the tutorial's duration. A tap jumps; without one the
    /// prompt stops and the character falls on.
    /// </summary>
    public IEnumerator WaitTapToPlay()
    {
        // Real time keeps the deadline apart from time scale: with a duration of 3, the prompt
        // stops 3 seconds after this starts even if time is slowed.
        float endTime = Time.realtimeSinceStartup + UIManager.Instance.TutorialDuration;
        while (Time.realtimeSinceStartup < endTime)
        {
            if (Input.GetMouseButtonDown(0))
            {
                UIManager.Instance.StopTapToPlay();
                Jump();
                yield break;
            }
            yield return null;
        }
        UIManager.Instance.StopTapToPlay();
    }

    public override void SetModeSpeedBoost(Vector3 direction, float speed, float duration)
    {
        base.SetModeSpeedBoost(direction, speed, duration);
        GameManager.Instance.SpeedBoost(duration);
    }

    public void SetModeBounce(Vector3 direction, bool vibrate)
    {
        if (vibrate && SC_SaveManager.saveContainer.b_vibrationsOn)
        {
            MMVibrationManager.Haptic(HapticTypes.Failure, false);
        }
        SetModeBounce(direction);
    }

    /// <summary>
    /// Follows target.position + offset, turned by rotateAngle, until SetModeFlyAfterStaticAnim.
    /// </summary>
    public void SetModeAnimStatic(Transform target, Vector3 offset, Vector3 rotateAngle, loopingManager.CurveType curveType)
    {
        animTarget = target;
        animOffset = offset;
        animRotation = Quaternion.Euler(rotateAngle);
        SetMode(Mode.AnimStatic);
    }

    public void SetModeFlyAfterStaticAnim(Vector3 velocity)
    {
        SetModeFly(velocity);
    }

    protected override void Die()
    {
        // Base Die clears CanTrigger first, which GameManager.Update reads to end the race.
        base.Die();
        OnCouldDie?.Invoke(new PossiblePause());
    }

    public override void ResetToStart()
    {
        base.ResetToStart();
        isLooping = false;
    }
}
