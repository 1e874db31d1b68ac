/*
 * Drives a cinematic camera, found among this object's children, around a target for the opening
 * and finish shots. The opening coroutine moves from a configured start pose to the gameplay
 * camera's rotation at a set distance, then copies that pose onto the gameplay camera and turns
 * itself off. The finish coroutines move the view from a starting pose to a fixed angle near the
 * target, then record an offset that LateUpdate keeps applying so the camera follows the target.
 * The coroutines are started by string name, so ResetCameraCinematic can stop any of them by name
 * and put the camera back at the opening pose.
 */
using UnityEngine;
using System.Collections;

public class SC_CinematicCamera : MonoBehaviour
{
    public static SC_CinematicCamera instance; // Instance for easy access
    public Transform t_target; // Target transform (for rotate around)
    private Transform t_hor; // Hor. axis transform for rotate
    [HideInInspector]
    public Camera cam_cinematic; // Child camera, target and as child of hor axis.

    public Camera cam_gameplay;

    [Header("Start Camera (General)")]
    [SerializeField][Range(1,3)]    private float startCam_duration = 1.5f;
    [SerializeField][Range(0,50)]   private float startCam_distanceStart = 10, startCam_distanceEnd = 32.6f;
    [SerializeField][Range(-10,10)] private float startCam_verticalOffset = 0;

    [Header("Start Camera (Start)")]
    [SerializeField][Range(-180,180)] private float startCam_initialRotX = 0;
    [SerializeField][Range(-180,180)] private float startCam_initialRotY = 180;
    [SerializeField][Range(-180,180)] private float startCam_initialRotZ = 0;

    [Header("End Camera (General)")]
    [SerializeField][Range(1,3)]    private float endCam_duration = 1.5f;
    /// <summary>
    /// Seconds for the anchor point to move from the starting position to the target. It is kept at
    /// or below 1, so with the default durations the anchor arrives before the rotation and
    /// distance finish.
    /// </summary>
    [SerializeField][Range(0.01f,1)]private float endCam_durationSwapGameplayToTarget = 0.4f;
    [SerializeField][Range(0,50)]   private float endCam_distanceStart = 32.6f, endCam_distanceEnd = 10;
    [SerializeField][Range(-2,2)]   private float endCam_verticalOffsetEnd = 0.5f;

    [Header("End Camera (End)")]
    [SerializeField][Range(-180,180)] private float endCam_targetRotX = -8;
    [SerializeField][Range(-180,180)] private float endCam_targetRotY = 180;
    [SerializeField][Range(-180,180)] private float endCam_targetRotZ = 0;

    void Awake() 
    {
        instance = this;

        t_hor = this.transform;
        cam_cinematic = GetComponentInChildren<Camera>();
    }

    // Reset cinematic camera
    void Start()
    {
        ResetCameraCinematic();
    }

    /// <summary>
    /// Offset from the target captured when a finish move ends. LateUpdate reapplies it while
    /// b_followPlayer is true.
    /// </summary>
    Vector3 v3_follow;
    bool b_followPlayer = false;

    /// <summary>
    /// Runs after Update, so the target's movement this frame is already applied. Only position
    /// follows the target, and rotation stays fixed.
    /// </summary>
    void LateUpdate()
    {
        if(b_followPlayer)
        {
            cam_cinematic.transform.position = t_target.position + v3_follow;
        }
    }

    public void StartCinematic()
    {
        // Starting by string is what allows StopCoroutine with the same name in
        // ResetCameraCinematic to stop it.
        StartCoroutine("StartCinematicCoroutine");
    }

    public void StartFinishCinematic()
    {
        StartCoroutine("StartFinishCinematicCoroutine");
    }

    /// <summary>
    /// Stops all three coroutines and turns following off, so nothing overwrites the start pose set
    /// here.
    /// </summary>
    public void ResetCameraCinematic()
    {
        StopCoroutine("StartFinishCinematicCoroutine");
        StopCoroutine("StartFinish2CinematicCoroutine");
        StopCoroutine("StartCinematicCoroutine");

        b_followPlayer = false;

        cam_cinematic.transform.eulerAngles = new Vector3(startCam_initialRotX,startCam_initialRotY,startCam_initialRotZ);
        // Example: with rotation (0, 180, 0), forward is (0, 0, -1), so the camera sits 10 units
        // along +z from the target, raised by the vertical offset.
        cam_cinematic.transform.position = t_target.position - cam_cinematic.transform.forward * startCam_distanceStart + Vector3.up * startCam_verticalOffset;
        cam_cinematic.enabled = true;
    }

    IEnumerator StartCinematicCoroutine()
    {
        cam_cinematic.enabled = true;
        // timeSinceLevelLoad follows Time.timeScale, so this move slows or pauses with game time.
        float f_startTime = Time.timeSinceLevelLoad;
        Quaternion q_startCamRot = cam_cinematic.transform.rotation;
        // Example: with a duration of 1.5, at 0.75 seconds the progress is 0.5. Rotation is
        // halfway to the gameplay camera's, distance is 21.3, and the vertical offset is half its
        // start value.
        while(Time.timeSinceLevelLoad < f_startTime + startCam_duration)
        {
            // Rotate
            cam_cinematic.transform.rotation = Quaternion.Lerp(q_startCamRot, cam_gameplay.transform.rotation, (Time.timeSinceLevelLoad-f_startTime)/startCam_duration);

            // Distance & offset from target
            cam_cinematic.transform.position = t_target.position 
                                                - cam_cinematic.transform.forward * Mathf.Lerp(startCam_distanceStart, startCam_distanceEnd, (Time.timeSinceLevelLoad-f_startTime)/startCam_duration)
                                                + Vector3.up * Mathf.Lerp(startCam_verticalOffset, 0, (Time.timeSinceLevelLoad-f_startTime)/startCam_duration);

            yield return null;
        }
        // The loop ends with progress just under 1, so the exact final rotation and distance are
        // set here.
        cam_cinematic.transform.rotation = cam_gameplay.transform.rotation;
        cam_cinematic.transform.position = t_target.position - cam_cinematic.transform.forward * startCam_distanceEnd;
        // Copying the pose onto the gameplay camera makes the switch back to it show the same
        // view.
        cam_gameplay.transform.rotation = cam_cinematic.transform.rotation;
        cam_gameplay.transform.position = cam_cinematic.transform.position;

        cam_cinematic.enabled = false;
    }

    #region New Coroutines
    IEnumerator StartFinishCinematicCoroutine()
    {
        cam_cinematic.enabled = true;
        // unscaledTime ignores Time.timeScale, so this move runs even when game time is slowed or
        // stopped.
        float f_startTime = Time.unscaledTime;
        Vector3 v3_startCamPos = cam_gameplay.transform.position;
        Quaternion q_startCamRot = cam_gameplay.transform.rotation;
        // Vector3.Lerp clamps its factor to 1. Example: with a 0.4 second swap, at 0.2 seconds the
        // anchor is halfway from the gameplay camera to the target, and from 0.4 seconds on it
        // stays on the target while rotation and distance keep changing.
        while(Time.unscaledTime < f_startTime + endCam_duration)
        {
            // Rotate
            cam_cinematic.transform.rotation = Quaternion.Lerp(q_startCamRot, Quaternion.Euler(endCam_targetRotX,endCam_targetRotY,endCam_targetRotZ), (Time.unscaledTime-f_startTime)/endCam_duration);

            // Position
            cam_cinematic.transform.position = Vector3.Lerp(v3_startCamPos, t_target.position, (Time.unscaledTime-f_startTime)/endCam_durationSwapGameplayToTarget) - cam_cinematic.transform.forward * Mathf.Lerp(endCam_distanceStart, endCam_distanceEnd, (Time.unscaledTime-f_startTime)/endCam_duration) + cam_cinematic.transform.up * Mathf.Lerp(0, endCam_verticalOffsetEnd, (Time.unscaledTime-f_startTime)/endCam_duration);

            yield return null;
        }
        cam_cinematic.transform.rotation = Quaternion.Euler(endCam_targetRotX,endCam_targetRotY,endCam_targetRotZ);
        cam_cinematic.transform.position = t_target.position - cam_cinematic.transform.forward * endCam_distanceEnd + cam_cinematic.transform.up * endCam_verticalOffsetEnd;
        // The offset is taken from the exact final pose, so following starts without a jump.
        v3_follow = cam_cinematic.transform.position - t_target.position;
        b_followPlayer = true;
    }

    // Start finish line camera
    IEnumerator StartFinish2CinematicCoroutine()
    {
        // Following is turned off first, otherwise LateUpdate would overwrite the position this
        // coroutine sets.
        b_followPlayer = false;

        cam_cinematic.enabled = true;
        float f_startTime = Time.unscaledTime;
        Vector3 v3_startCamPos = cam_cinematic.transform.position;
        Quaternion q_startCamRot = cam_cinematic.transform.rotation;
        // Starts from the cinematic camera's current pose and moves to a fixed angle of (-8, 180,
        // 0), distance 20 down to 15 and height 2 down to 1. These replace the serialized end
        // values.
        while(Time.unscaledTime < f_startTime + endCam_duration)
        {
            // Rotate
            cam_cinematic.transform.rotation = Quaternion.Lerp(q_startCamRot, Quaternion.Euler(-8,180,0), (Time.unscaledTime-f_startTime)/endCam_duration);

            // Position
            cam_cinematic.transform.position = Vector3.Lerp(v3_startCamPos, t_target.position, (Time.unscaledTime-f_startTime)/endCam_durationSwapGameplayToTarget) - cam_cinematic.transform.forward * Mathf.Lerp(20, 15, (Time.unscaledTime-f_startTime)/endCam_duration) + cam_cinematic.transform.up * Mathf.Lerp(2, 1, (Time.unscaledTime-f_startTime)/endCam_duration);

            yield return null;
        }
        cam_cinematic.transform.rotation = Quaternion.Euler(-8,180,0);

        cam_cinematic.transform.position = t_target.position - cam_cinematic.transform.forward * 15 + cam_cinematic.transform.up * 1f;

        v3_follow = cam_cinematic.transform.position - t_target.position;
        b_followPlayer = true;
    }
    #endregion

    /// <summary>
    /// Both cameras get the same background, so switching between them does not change the
    /// background colour.
    /// </summary>
    public void SetCamerasColor(Color _col)
    {
        this.cam_cinematic.backgroundColor = _col;
        this.cam_gameplay.backgroundColor = _col;
    }
}
