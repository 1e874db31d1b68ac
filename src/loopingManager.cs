/*
 * Handles a curved track piece. A non-looping, triggerable, non-invincible MainCharacter that
 * enters is marked isLooping, given a game speed boost, and snapped to TargetFollow plus
 * OffsetTarget over 0.4 s. Then it is put into a static animation that follows TargetFollow while
 * this Animator plays "looping". detachPlayer releases it with a forward and upward launch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class loopingManager : MonoBehaviour {
    Animator anim;
    public enum CurveType {
        Looping,
        Toboggant,
        Spirale
    }

    [Header("Detach Player")]
    public float DetachSpeedForward = 100;
    public float DetachSpeedUp = 50;
    public float DelayDetachCam = 0.3f;

	[Header("Attach Player")]
    public float DelayBeforeAttach = 1f;
	public Transform TargetFollow;
	public Vector3 rotateAngle = new Vector3(0, 0, 0);
	public Vector3 OffsetTarget = new Vector3 (0, 0, 0);
    public float CamFieldOfView = 40;
    private float startCam;
    public CurveType curveType;


	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
        startCam = Camera.main.fieldOfView;
	}

	void OnTriggerEnter (Collider other) {
		MainCharacter player = other.GetComponent<MainCharacter> ();
		if(player != null && !player.isLooping && player.CanTrigger && !player.IsInvincible)
		{
            // Setting the flag at once makes repeated trigger entries during the loop fail the
            // check above.
            player.isLooping = true;  
            GameManager.Instance.SpeedBoost2(0.5f);
            StartCoroutine(player.SnapToPosition(TargetFollow.position + OffsetTarget, 0.4f, false));
            // The delay matches the 0.4 s snap, so the animation mode starts after the character
            // is in place.
            StartCoroutine(SetPlayerModeBoost(0.4f));
        }
    }

    private IEnumerator SetPlayerModeBoost(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        MainCharacter.Instance.SetModeAnimStatic(TargetFollow, OffsetTarget, rotateAngle, curveType);
        anim.SetTrigger("looping");
    }

    public void detachPlayer()
    {
        // Puts the character back on x = 0, keeping y and z.
        MainCharacter.Instance.transform.position = new Vector3(0, MainCharacter.Instance.transform.position.y, MainCharacter.Instance.transform.position.z);
        MainCharacter.Instance.SetModeFlyAfterStaticAnim(Vector3.forward * DetachSpeedForward + Vector3.up * DetachSpeedUp);

        MainCharacter.Instance.transform.rotation = Quaternion.identity;
        // Clearing the flag lets this trigger and Ring's player check accept the character again.
        MainCharacter.Instance.isLooping = false;
    }

}
