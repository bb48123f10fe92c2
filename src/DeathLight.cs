/*
 * Animates a two-piece light beam by changing its horizontal scale. Initialize resets both pieces
 * to zero width at full height and places them below their spawn positions. Setting descending
 * widens the beam until its scale reaches 1 and then switches to pulling. Setting fading narrows
 * it to zero and then zeroes both scales. Nothing in this class sets descending or fading to true.
 */
using UnityEngine;

public class DeathLight : MonoBehaviour {

    public GameObject lightPrefab;
    public GameObject lightBottomPrefab;

    public bool descending;
    public bool pulling;
    public bool fading;

    public float speed = 1;

    float scaleX = 1;
    float scaleY = 1;
    float maxScaleY = 8.7f;

    /// <summary>
    /// These are captured once in Start, so repeated Initialize calls start from the same base
    /// instead of adding up offsets.
    /// </summary>
    Vector3 spawnPositionLight;
    Vector3 spawnPositionBottomLight;

    void Start()
    {
        spawnPositionLight = lightPrefab.transform.localPosition;
        spawnPositionBottomLight = lightBottomPrefab.transform.localPosition;

        Initialize();
    }

	public void Initialize()
    {
        scaleX = 0;
        scaleY = maxScaleY;

        lightPrefab.transform.localScale = new Vector3(scaleX, scaleY);
        lightPrefab.transform.localPosition = spawnPositionLight;
        // Offsets follow the height: 8.7 * 0.55 = 4.785 down for the beam, and 8.7 * 1.117 for the
        // bottom piece.
        lightPrefab.transform.localPosition += Vector3.down * scaleY * 0.55f;

        lightBottomPrefab.transform.localScale = new Vector3(scaleX, 1);
        lightBottomPrefab.transform.localPosition = spawnPositionBottomLight;
        lightBottomPrefab.transform.localPosition += Vector3.down * scaleY * 1.117f;

        // Set after the zero scale is applied, so descending grows from 0.05 and reaches 1 in
        // about 0.475 s at 2 per second.
        scaleX = 0.05f;

        descending = false;
        pulling = false;
        fading = false;
    }

    void Update()
    {
        if(descending)
        {
            scaleX += 2 * Time.deltaTime;

            lightPrefab.transform.localScale = new Vector3(scaleX, scaleY);
            lightBottomPrefab.transform.localScale = new Vector3(scaleX, 1);

            if(scaleX >= 1)
            {
                descending = false;
                pulling = true;
            }
        }
        else if(fading)
        {
            scaleX -= 2 * Time.deltaTime;

            lightPrefab.transform.localScale = new Vector3(scaleX, scaleY);
            lightBottomPrefab.transform.localScale = new Vector3(scaleX, 1);

            if (scaleX <= 0)
            {
                fading = false;
                // Zeroing all axes also covers scaleX overshooting below 0 on the last frame.
                lightPrefab.transform.localScale = Vector3.zero;
                lightBottomPrefab.transform.localScale = Vector3.zero;
            }
        }
    }
}
