/*
 * Asset, creatable from the editor menu, holding a GameObject and a float distance.
 */
using UnityEngine;

[CreateAssetMenu]
public class BuildingPattern : ScriptableObject
{
    public float distanceFromLastZ;
    public GameObject type;
}
