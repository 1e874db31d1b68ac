/*
 * Exposes a single scene-wide instance, assigned in Awake and replaced by any later instance's
 * Awake, that holds pattern settings and picks a random child transform of a given parent.
 */
using UnityEngine;

public class PatternManager : MonoBehaviour
{
    public Patterns patterns;
    private const string PATTERN_TAG = "Pattern";

    public static PatternManager Instance { get; private set; }

    public Vector3 firstGripPosition;
    public float patternLengthZ;
    private void Awake()
    {
        Instance = this;
    }

    public Transform GetRandomPatternInChildren(Transform parent)
    {
        int randomPatternIndex = Random.Range(0, parent.childCount);
        Transform pattern = parent.GetChild(randomPatternIndex);
        return pattern;
    }
}
