using UnityEngine;

public class KillAfterTime : MonoBehaviour {
    public float timeToLive = 0.1f;
    // Start is called before the first frame update
    void Start() {
        // Invoke finds the method by its name string, so renaming DestroyObject silently stops the
        // call.
        Invoke("DestroyObject", timeToLive);
    }
    

    void DestroyObject() {
        Destroy(gameObject);
    }
}
