using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Each bullet removes itself ten seconds after spawning, so missed shots don't pile up.
        StartCoroutine(DestroyAfterDelay(10f));
    }

    // Update is called once per frame
    void Update()
    {

    }
    public IEnumerator DestroyAfterDelay(float Delay = 10f)
    {
        yield return new WaitForSeconds(Delay);

        Destroy(gameObject);
        yield return null;
    }

}
