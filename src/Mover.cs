using UnityEngine;

// Shared by the objects whose speed GameManager sets at load and puts back at each run.
public class Mover : MonoBehaviour {
    public float speed;
    private float startingSpeed;

    public void InitSpeed(float s) {
        speed = startingSpeed = s;
    }

    public void ResetSpeed() {
        speed = startingSpeed;
    }
}
