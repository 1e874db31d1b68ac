using UnityEngine;

/// <summary>
/// The end line: racers past its z have finished; its y is the ground they land on.
/// </summary>
public class EndLevel : MonoBehaviour
{
    public static EndLevel Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
