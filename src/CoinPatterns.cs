/*
 * Menu-creatable asset holding an editable list of MovingCoins entries.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Coin Patterns")]
public class CoinPatterns : ScriptableObject
{
    public List<MovingCoins> patterns;
}
