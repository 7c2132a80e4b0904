/*
 * Tracks the colliders inside this object's trigger and, every fixed step, sets CurrentlyColliding
 * if one of them carries TargetTag. The trigger callbacks only maintain the list. FixedUpdate
 * rebuilds the flag from scratch each step, so other scripts should read the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColliderChecker : MonoBehaviour
{
    private List<Collider> collidingObjects = new List<Collider>();
    public bool CurrentlyColliding=false;

    public string TargetTag = "ENEMY";

    void OnTriggerEnter(Collider other)
    {
        // Check if the colliding object is not already in the list
        if (!collidingObjects.Contains(other))
        {
            collidingObjects.Add(other);
            Debug.Log("Collision started with: " + other.gameObject.name);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Check if the colliding object is in the list and remove it
        if (collidingObjects.Contains(other))
        {
            collidingObjects.Remove(other);
            Debug.Log("Collision ended with: " + other.gameObject.name);
        }
    }

    void Start()
    {
        
    }
    void Update()
    {

    }

    private void FixedUpdate()
    {
        bool found = false;
        string message = "";
        if (collidingObjects.Count > 0)
        {
            foreach (var item in collidingObjects)
            {
                try
                {
                    message = "`n Colliding Gameobject is " + item.gameObject.name + "  and that tag is " + item.gameObject.tag;
                    if (item.gameObject.tag == TargetTag)
                    {
                        CurrentlyColliding = true;
                        found = true;
                        message += "  And that's a hit";
                    }
                    Debug.Log(message);
                }
                catch (MissingReferenceException)
                {
                    // A destroyed collider can stay in the list, and touching it throws. Removing
                    // it inside the foreach requires the break, which also leaves the remaining
                    // entries unchecked for this step.
                    collidingObjects.Remove(item);
                    break;
                }
            }
        }
        else
        {
            Debug.Log("List empty = " + collidingObjects.Count);
        }
        // If nothing matched this step, including when the list is empty, the flag is cleared.
        if (!found)
        {
            Debug.Log("Cant find enemy. List = " + collidingObjects.Count);
            CurrentlyColliding = false;
        }
    }
}
