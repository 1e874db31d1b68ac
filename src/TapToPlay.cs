/*
 * Two public methods activate or deactivate the object this sits on.
 */
using UnityEngine;

public class TapToPlay : MonoBehaviour
{
    public void ToggleOn()
    {
        gameObject.SetActive(true);
    }

    public void ToggleOff()
    {
        gameObject.SetActive(false);
    }
}
