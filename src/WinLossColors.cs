/*
 * Asset holding two sprites, serialized through auto-property backing fields and settable only
 * inside the class.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "WinLoss Sprites")]
public class WinLossColors : ScriptableObject
{
    [field: SerializeField] public Sprite winColor { get; private set; }
    [field: SerializeField] public Sprite lossColor { get; private set; }
}
