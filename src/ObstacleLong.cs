/*
 * Bounces any MainCharacter on a CollideGripAndCoin collider straight up in world space, with no
 * trigger, invincibility or side check.
 */
using UnityEngine;

public class ObstacleLong : MonoBehaviour
{
    void Awake()
    {     
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "CollideGripAndCoin")
            return;

        MainCharacter player = other.GetComponent<MainCharacter>();
        if (player)
        {
            player.SetModeBounce(Vector3.up, true);
        }
    }
}
