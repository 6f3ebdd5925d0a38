/*
 * Turns its own enabled flag on or off through Activate and Deactivate.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour {
    public void Activate() {
        enabled = true;
    }

    public void Deactivate() {
        enabled = false;
    }
}
