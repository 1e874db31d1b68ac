/*
 * Launches a character that enters the child Trigger. The ring snaps the character to its centre
 * over 0.9 s and turns toward propulsion over 0.5 s. After 0.2 real seconds it gives the character
 * a speed boost along propulsion, and after one real second it eases back to identity rotation.
 * Players must not be boosting or looping, and invincible ones are ignored. AIs need takeBoosts.
 */
using System.Collections;
using UnityEngine;

public class Ring : MonoBehaviour {

    [SerializeField]
    Trigger collider;

    [field: SerializeField]
    public float ringSpeed { get; private set; } = 125;
    [field: SerializeField]
    public float speedDuration { get; private set; } = 1;
    [field: SerializeField]
    public Vector3 propulsion { get; private set; } = new Vector3(0, 1, 1);

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        collider.OnEnter += Collider_OnEnter;
    }

    private void Collider_OnEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        AI ai = other.GetComponent<AI>();

        MainCharacter player = other.GetComponent<MainCharacter>();
        if (player && player.CanTrigger && !player.b_isInBoostState && !player.isLooping)
        {
            if (player.IsInvincible)
                return;

                // The flag is set before any coroutine runs, so later trigger entries are refused;
                // this class never clears it.
                player.b_isInBoostState = true;
                StartCoroutine(player.SnapToPosition(transform.position, 0.9f, true));
                StartCoroutine(ChangeOrientation(propulsion, 0.5f));
                StartCoroutine(SetPlayerModeBoost(player, 0.2f));
                StartCoroutine(ResetRotation(1f));

                animator.SetTrigger("Shoot");
        }
        else if(ai && ai.CanTrigger && !ai.b_isInBoostState && ai.takeBoosts)
        {
            ai.b_isInBoostState = true;
            StartCoroutine(ai.SnapToPosition(transform.position, 0.9f));
            StartCoroutine(ChangeOrientation(propulsion, 0.5f));
            StartCoroutine(SetAIModeBoost(ai, 0.2f));
            StartCoroutine(ResetRotation(1f));

            animator.SetTrigger("Shoot");
        }
    }

    /// <summary>
    /// Slerp clamps t, so a last frame with elapsed past duration does no harm. For duration 0.5,
    /// elapsed 0.52 gives t 1.04, which is treated as 1. The assignment after the loop lands
    /// exactly on the target.
    /// </summary>
    IEnumerator ChangeOrientation(Vector3 direction, float duration)
    {
        float elapsedTime = 0.0f;
        Quaternion startRotation = transform.rotation;
        while (elapsedTime <= duration)
        {
            // Unscaled time keeps the turn moving even when timeScale is slowed or zero.
            elapsedTime += Time.unscaledDeltaTime;
            transform.rotation = Quaternion.Slerp(
                startRotation,
                Quaternion.LookRotation(direction),
                elapsedTime / duration);
            yield return null;
        }
        transform.rotation = Quaternion.LookRotation(direction);
    }

    IEnumerator ResetRotation(float duration)
    {
        // Holds the launch orientation for one real-time second, then eases back over duration
        // seconds.
        yield return new WaitForSecondsRealtime(1);
        float elapsedTime = 0.0f;
        // ChangeOrientation finishes near 0.5 s and this starts easing at 1 s, so the two do not
        // overlap. The start rotation is read at that moment.
        Quaternion startRotation = transform.rotation;
        while (elapsedTime <= duration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            transform.rotation = Quaternion.Slerp(
                startRotation,
                Quaternion.identity,
                elapsedTime / duration);
            yield return null;
        }
        transform.rotation = Quaternion.identity;
    }

    IEnumerator SetPlayerModeBoost(MainCharacter character, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // With the default (0,1,1), the direction is about (0,0.707,0.707): up and forward at 45
        // degrees.
        character.SetModeSpeedBoost(propulsion.normalized, ringSpeed, speedDuration);
    }

    IEnumerator SetAIModeBoost(AI ai, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        ai.SetModeSpeedBoost(propulsion.normalized, ringSpeed, speedDuration);
    }

    IEnumerator StartBumpAnim(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        animator.SetTrigger("Shoot");
    }
}
