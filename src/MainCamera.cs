/*
 * Keeps the camera trailing a target at a fixed offset and plays two timed zoom effects on it.
 * Start measures the default and zoom offsets from where baseTransform and zoomTransform sit
 * relative to the target, so those markers must be placed in the scene beforehand. LateUpdate
 * eases the camera toward target plus currentOffset each frame. The zoom coroutines change
 * currentOffset, the field of view and smoothTime, setting smoothTime to zero while they run so
 * the camera keeps up without lag, then writing 0.15 back in place of the inspector value.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform target;
    [SerializeField] private Camera cam;
    [SerializeField] private Transform baseTransform;
    [SerializeField] private Transform zoomTransform;

    [Header("Settings")]
    [SerializeField]
    [Range(0, 1)]
    
    private float smoothTime;
    [SerializeField] private AnimationCurve zoomCurve;
    [SerializeField] private AnimationCurve zoomCurve2;

    private Vector3 currentOffset;
    private Vector3 defaultOffset;
    private Vector3 zoomOffset;
    private Vector3 velocity;
    private Vector3 targetedPosition;
    private float defaultFOV;

    private void Start()
    {
        defaultFOV = cam.fieldOfView;
        defaultOffset = baseTransform.position - target.position;
        zoomOffset = zoomTransform.position - target.position;
        currentOffset = defaultOffset;

        cam.transform.position = target.position + currentOffset;
    }

    private void LateUpdate()
    {
        targetedPosition = target.position + currentOffset;
        // The damping time is 80 percent of smoothTime, so 0.15 gives 0.12 seconds.
        cam.transform.position = Vector3.SmoothDamp(cam.transform.position, targetedPosition, ref velocity, smoothTime * 0.8f);
    }

    public void InstantTeleport()
    {
        targetedPosition = target.position + currentOffset;
        cam.transform.position = targetedPosition;
    }

    public void StartZoomFade(float duration)
    {
        StartCoroutine(FadeZoomInOut(duration));
    }

    public void StartZoomFade2(float duration)
    {
        StartCoroutine(FadeZoomInOut2(duration));
    }

    public System.Collections.IEnumerator FadeZoomInOut(float zoomDuration)
    {
        float elapsedTime = 0f;
        float startFov = cam.fieldOfView;
        Vector3 realOffset = cam.transform.position - target.position;

        smoothTime = 0f;

        while (elapsedTime <= zoomDuration)
        {
            // Unscaled time keeps the zoom running when Time.timeScale is zero or slowed.
            elapsedTime += Time.unscaledDeltaTime;
            cam.fieldOfView = Mathf.Lerp(startFov, defaultFOV, zoomCurve.Evaluate(elapsedTime / zoomDuration));
            // Starting from the camera's actual offset avoids a jump; halfway through a 2-second
            // zoom the curve is sampled at 0.5.
            currentOffset = Vector3.Lerp(realOffset, zoomOffset, zoomCurve.Evaluate(elapsedTime / zoomDuration));
            yield return null;
        }

        smoothTime = 0.15f;
        currentOffset = defaultOffset;
    }

    public System.Collections.IEnumerator FadeZoomInOut2(float zoomDuration)
    {
        float elapsedTime = 0f;
        float startFov = cam.fieldOfView;
        float endFOV = 50;

        smoothTime = 0f;

        while (elapsedTime <= zoomDuration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            cam.fieldOfView = Mathf.Lerp(startFov, endFOV, zoomCurve2.Evaluate(elapsedTime / zoomDuration));
            yield return null;
        }
        cam.fieldOfView = startFov;
        smoothTime = 0.15f;
    }
}
