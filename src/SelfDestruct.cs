/*
 * Destroys its GameObject once life seconds have counted down.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour {
    public float life = 1;

    void Update() {
        life -= Time.deltaTime;
        if (life < 0) { Destroy(gameObject); }
    }
}
