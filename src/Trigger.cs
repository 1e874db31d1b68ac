using System;
using UnityEngine;

/// <summary>
/// Hands its trigger on to whoever listens, so a parent can react to a child's collider.
/// </summary>
public class Trigger : MonoBehaviour
{
    public event Action<Collider> OnEnter;

    private void OnTriggerEnter(Collider other)
    {
        OnEnter?.Invoke(other);
    }
}
