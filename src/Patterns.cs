/*
 * Holds five Transform slots ordered by difficulty, editable inline in Unity's Inspector.
 */
using UnityEngine;

[System.Serializable]
public class Patterns
{
    public Transform veryEasy;
    public Transform easy;
    public Transform medium;
    public Transform mediumHard;
    public Transform hard;
}
