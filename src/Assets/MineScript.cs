/*
 * A homing mine that chases the object tagged Player and explodes when the player is gone, when
 * the player comes within two units, or when a four-second arming countdown runs out. The
 * countdown and its sound start the first time the player is inside proximityThreshold. The stored
 * coroutine handle stops that from repeating, and the coroutine only sets a flag that Update
 * checks on later frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MineScript : MonoBehaviour
{
    public bool activated = true;
    public float speed = 2.0f;
    public float proximityThreshold = 5.0f;
    private bool triggered;
    private bool CountdownOver;
    public AudioClip soundClip; // Reference to the sound clip
    private AudioSource audioSource;

    public GameObject explosion;

    GameObject player;
    private Coroutine countdown;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        LoadSound();
    }

    void Update()
    {
        // Unity's null check is also true once the player object has been destroyed, so the mine
        // blows up when the rocket dies.
        if (player == null)
        {
            Debug.Log("no player");
            Instantiate(explosion, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        if (activated && player != null)
        {
            Transform targetTransform = player.GetComponent<Transform>();
            // Calculate the direction towards the target position
            Vector3 direction = targetTransform.position - transform.position;

            // Normalize the direction to get a unit vector
            Vector3 normalizedDirection = direction.normalized;

            // Move the object towards the target position
            transform.position += normalizedDirection * speed * Time.deltaTime;

            // Check if the player is within the proximity threshold
            float distanceToTarget = Vector3.Distance(targetTransform.position, transform.position);
            // With the defaults, arming starts inside 5 units and the mine bursts at once inside
            // 2, so a player staying beyond 2 units gets four seconds.
            if (distanceToTarget < proximityThreshold && countdown == null)
            {
                // Start the countdown
                countdown = StartCoroutine(StartArming());
                PlayAudio();
            }
            if (CountdownOver)
            {
                Instantiate(explosion, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
            if (distanceToTarget < 2)
            {
                Debug.Log("Mine hit player");
                Instantiate(explosion, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
        }

    }

    private void LoadSound()
    {
        if (soundClip != null)
        {
            audioSource = gameObject.GetComponent<AudioSource>();
            // Reuses an AudioSource already on the object, otherwise adds one. Without a clip,
            // audioSource stays null and PlayAudio does nothing.
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.spatialBlend = 15f;
            audioSource.clip = soundClip;
        }
        else
        {
            Debug.LogError("No AudioClip assigned. Please assign an AudioClip in the Inspector.");
        }
    }

    private void PlayAudio()
    {
        if (audioSource != null)
        {
            audioSource.Play();
        }
    }

    private IEnumerator StartArming()
    {
        // Wait for the specified countdown duration
        yield return new WaitForSeconds(4f);
        // Call the arming method after the countdown
        CountdownOver = true;
    }
}
