/*
 * On awake, hides every visual variant, shows one picked at random, and keeps its MeshRenderer so
 * ChangeMaterial can recolour it. When a collider tagged CollideGripAndCoin enters, a triggerable,
 * non-invincible MainCharacter is bounced along the obstacle's up axis, away from the side it came
 * from, with a sound. Otherwise an AI that collides with obstacles gets the same bounce without
 * sound. Either case plays Bump.
 */
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    [SerializeField]
    List<GameObject> visualObstacles = new List<GameObject>();

    GameObject currentObstacle;
    MeshRenderer currentMesh;
    
    Animator animator;

    void Awake()
    {
        foreach(GameObject go in visualObstacles)
        {
            go.SetActive(false);
        }

        animator = GetComponent<Animator>();
        // The int overload of Random.Range excludes its maximum, so the index is 0 to Count-1. The
        // list must hold at least one entry.
        currentObstacle = visualObstacles[Random.Range(0, visualObstacles.Count)];
        currentMesh = currentObstacle.GetComponent<MeshRenderer>();

        currentObstacle.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {

        if (other.tag != "CollideGripAndCoin")
            return;

        AI ai = other.GetComponent<AI>();

        MainCharacter player = other.GetComponent<MainCharacter>();
        if (player && player.CanTrigger && !player.IsInvincible)
        {
            SC_SoundManager.PlaySoundEffect("bounce", 1f);

            // A positive dot means the character is on the +up side. For example, up (0,1,0) and a
            // character above gives dot > 0, so it is pushed up.
            if (Vector3.Dot((player.transform.position - transform.position).normalized, transform.up) > 0)
            {
                player.SetModeBounce(transform.up, true);
            }
            else
            {
                player.SetModeBounce(-transform.up, true);
            }

            animator.SetTrigger("Bump");

            // Returning here skips the AI check, so a collider with both components is handled
            // only as the player.
            return;
        }

        if (ai && ai.CanTrigger && !ai.IsInvincible && ai.collideWithObstacles)
        {
            if (Vector3.Dot((ai.transform.position - transform.position).normalized, transform.up) > 0)
            {
                ai.SetModeBounce(transform.up);
            }
            else
            {
                ai.SetModeBounce(-transform.up);
            }

            animator.SetTrigger("Bump");
        }
    }

    public void ChangeMaterial(Material mat)
    {
        currentMesh.sharedMaterial = mat;
    }
}
