/*
 * Each frame turns this object to face target. With lookAtOnlyYaw set, it flattens the target to
 * its own height so it turns only about the vertical axis. A null target does nothing.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform target;
    public bool lookAtOnlyYaw = false;

    void Update()
    {
        
        if (target != null)
        {
            if (lookAtOnlyYaw)
            {
                // Look only around the Y-axis
                Vector3 targetPosition = new Vector3(target.position.x, transform.position.y, target.position.z);
                transform.LookAt(targetPosition);
            }
            else
            {
                // Look at the entire 3D space
                transform.LookAt(target);
            }
        }
        
    }
}
