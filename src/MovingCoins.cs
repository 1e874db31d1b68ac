using UnityEngine;

public class MovingCoins : MonoBehaviour {

    [SerializeField][Range(0, 200)] float _spinSpeed = 30f;
    [SerializeField] bool _clockwise = true;

    void Update () {
        // Spins about the x axis, one way or the other.
        transform.Rotate(Time.deltaTime * _spinSpeed * (_clockwise ? Vector3.right : Vector3.left));
    }
}
