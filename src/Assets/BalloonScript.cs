/*
 * Drives a decorative balloon that is coloured at random once and then drifts sideways while
 * bobbing. Start sets the per-instance bob values, records the starting height and paints every
 * part group. After that, FixedUpdate runs the sideways move and then the bob. The bob overwrites
 * only the world Y, so the drift and the sine wave never compete for the same axis.
 */
using UnityEngine;

public class BalloonScript : MonoBehaviour
{
    public float bobbingSpeed = 2.0f;
    public float bobbingHeight = 0.5f;
    public float Speed = 2.0f;
    public GameObject[] Colour1Objects, Colour2Objects, BrownPartsA, BrownPartsB, GreyPartsA, GreyPartsB;

    public Material[] materialsPool, BrownPool, GreyPool;
    public bool OppositeDirection = false;
    private float originalY;

    private void Start()
    {

        // Each balloon gets its own rhythm. With the defaults, the speed lands between 1.5 and 2.5
        // and the height between 0.2 and 0.8, so neighbouring balloons fall out of step.
        bobbingSpeed += Random.RandomRange(-0.5f, 0.5f);
        bobbingHeight += Random.RandomRange(-0.3f, 0.3f);
        // The bob is computed around this world Y, so it is read before any movement happens.
        originalY = transform.position.y;
        PaintBrown();
        PaintGrey();
        Material randomColour = GetRandColour();
        foreach (var part in Colour1Objects)
        {
            part.GetComponent<MeshRenderer>().material = randomColour;
        }
        // The second group draws again on its own, so both groups can end up with the same
        // material.
        randomColour = GetRandColour();
        foreach (var part in Colour2Objects)
        {
            part.GetComponent<MeshRenderer>().material = randomColour;
        }

    }

    void PaintBrown()
    {
        // The integer draw gives 0 to 9, so 0 to 4 is an even chance of either pairing. BrownPool
        // needs at least two entries.
        if (Random.RandomRange(0, 10) < 5)
        {
            foreach (var part in BrownPartsA)
            {
                part.GetComponent<MeshRenderer>().material = BrownPool[0];
            }
            foreach (var part in BrownPartsB)
            {
                part.GetComponent<MeshRenderer>().material = BrownPool[1];
            }
        }
        else
        {
            foreach (var part in BrownPartsA)
            {
                part.GetComponent<MeshRenderer>().material = BrownPool[1];
            }
            foreach (var part in BrownPartsB)
            {
                part.GetComponent<MeshRenderer>().material = BrownPool[0];
            }
        }
    }
    void PaintGrey()
    {
        if (Random.RandomRange(0, 10) < 5)
        {
            foreach (var part in GreyPartsA)
            {
                part.GetComponent<MeshRenderer>().material = GreyPool[0];
            }
            foreach (var part in GreyPartsB)
            {
                part.GetComponent<MeshRenderer>().material = GreyPool[1];
            }
        }
        else
        {
            foreach (var part in GreyPartsA)
            {
                part.GetComponent<MeshRenderer>().material = GreyPool[1];
            }
            foreach (var part in GreyPartsB)
            {
                part.GetComponent<MeshRenderer>().material = GreyPool[0];
            }
        }
    }

    private void Update() { }

    void FixedUpdate()
    {
        MoveObject();
        BobEffect();
    }

    private Material GetRandColour()
    {
        // With an empty materialsPool the draw returns 0 and the index throws, so the pool needs
        // at least one entry.
        int rand = Random.RandomRange(0, materialsPool.Length);
        return materialsPool[rand];
    }


    void MoveObject()
    {
        if (!OppositeDirection)
        {
            // Moves Speed/100 units along local X each fixed step; with Speed 2 that is 0.02 per
            // step.
            this.transform.Translate((Vector3.right / 100) * Speed);
        }
        else
        {
            this.transform.Translate((-Vector3.right / 100) * Speed);
        }
    }

    void BobEffect()
    {
        // Calculate the new Y position based on a sine wave
        float newY = originalY + Mathf.Sin(Time.time * bobbingSpeed) * bobbingHeight;

        // Set the new position
        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
    }
}
