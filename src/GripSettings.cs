/*
 * Asset holding three materials, one each for enabled, activated and disabled.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Grip")]
public class GripSettings : ScriptableObject
{
    public Material enabledMat;
    public Material activatedMat;
    public Material disabledMat;
}
