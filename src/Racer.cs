using System.Collections;
using UnityEngine;

/// <summary>
/// What the player and the AIs share: the run-up, flight under gravity, ring boosts, bounces and
/// snaps, and the landing on the ground at EndLevel's y, which finishes the race past the end line
/// and ends it before.
/// </summary>
public class Racer : MonoBehaviour
{
    protected enum Mode { Idle, Run, Fly, Boost, Snap, AnimStatic }

    [Header("Speeds")]
    [SerializeField] protected float runSpeed = 30;
    [SerializeField] protected float runUpLength = 30;
    [SerializeField] protected Vector3 jumpVelocity = new Vector3(0, 20, 40);
    [SerializeField] protected float gravity = 30;
    [SerializeField] protected float bounceSpeed = 25;

    [Header("References")]
    [SerializeField] protected GameObject crown;

    public Vector3 startPosition { get; private set; }
    public bool b_isInBoostState;
    public bool HasFinished { get; private set; }
    public bool CanTrigger { get; private set; } = true;
    /// <summary>
    /// True while a ring boost or a loop carries the racer.
    /// </summary>
    public bool IsInvincible => mode == Mode.Boost || mode == Mode.AnimStatic;

    protected Mode mode = Mode.Idle;
    // Counts mode changes, so a snap can tell that a new mode started meanwhile.
    private int modeCount;
    private bool jumpAtRunUpEnd;
    private Vector3 velocity;
    private float boostTimeLeft;

    protected virtual void Awake()
    {
        startPosition = transform.position;
    }

    protected void SetMode(Mode newMode)
    {
        mode = newMode;
        modeCount++;
    }

    protected void SetModeFly(Vector3 newVelocity)
    {
        velocity = newVelocity;
        SetMode(Mode.Fly);
    }

    /// <summary>
    /// Runs along +z for the run-up; at its end the racer jumps by itself when jumpAtEnd is set,
    /// otherwise it drops off the edge and the tap prompt starts.
    /// </summary>
    public void SetModeRun(bool jumpAtEnd)
    {
        jumpAtRunUpEnd = jumpAtEnd;
        SetMode(Mode.Run);
    }

    protected void Jump()
    {
        SetModeFly(jumpVelocity);
    }

    public virtual void SetModeSpeedBoost(Vector3 direction, float speed, float duration)
    {
        velocity = direction * speed;
        boostTimeLeft = duration;
        SetMode(Mode.Boost);
    }

    public void SetModeBounce(Vector3 direction)
    {
        SetModeFly(direction * bounceSpeed);
    }

    /// <summary>
    /// Moves the racer to position over duration seconds of real time. With endOnNewMode, a mode
    /// that starts meanwhile ends the snap.
    /// </summary>
    public IEnumerator SnapToPosition(Vector3 position, float duration, bool endOnNewMode = true)
    {
        SetMode(Mode.Snap);
        int snapMode = modeCount;
        Vector3 start = transform.position;
        float elapsedTime = 0;
        while (elapsedTime < duration)
        {
            if (endOnNewMode && modeCount != snapMode)
                yield break;
            elapsedTime += Time.unscaledDeltaTime;
            transform.position = Vector3.Lerp(start, position, elapsedTime / duration);
            yield return null;
        }
        if (modeCount == snapMode)
            SetMode(Mode.Fly);
    }

    protected virtual void Update()
    {
        if (mode == Mode.Run)
        {
            transform.position += Vector3.forward * runSpeed * Time.deltaTime;
            if (transform.position.z - startPosition.z >= runUpLength)
            {
                if (jumpAtRunUpEnd)
                {
                    Jump();
                }
                else
                {
                    SetModeFly(Vector3.forward * runSpeed);
                    UIManager.Instance.StartTapToPlay();
                }
            }
        }
        else if (mode == Mode.Boost || mode == Mode.Fly)
        {
            if (mode == Mode.Fly)
                velocity += Vector3.up * -gravity * Time.deltaTime;
            else
                boostTimeLeft -= Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            if (mode == Mode.Boost && boostTimeLeft <= 0)
            {
                b_isInBoostState = false;
                SetMode(Mode.Fly);
            }
            if (transform.position.y <= EndLevel.Instance.transform.position.y)
                Land();
        }
    }

    void Land()
    {
        transform.position = new Vector3(transform.position.x, EndLevel.Instance.transform.position.y, transform.position.z);
        SetMode(Mode.Idle);
        if (transform.position.z > EndLevel.Instance.transform.position.z)
            HasFinished = true;
        else
            Die();
    }

    protected virtual void Die()
    {
        CanTrigger = false;
    }

    public void ToggleCrown(bool on)
    {
        crown.SetActive(on);
    }

    /// <summary>
    /// Back to the start position, idle, for the next race.
    /// </summary>
    public virtual void ResetToStart()
    {
        transform.position = startPosition;
        transform.rotation = Quaternion.identity;
        velocity = Vector3.zero;
        SetMode(Mode.Idle);
        HasFinished = false;
        CanTrigger = true;
        b_isInBoostState = false;
    }
}
