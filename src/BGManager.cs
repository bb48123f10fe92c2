/*
 * Scrolls a set of background layers left every frame at their own speed times speedMultiplier. It
 * stops everything once a non-repeating layer passes its end position. Children of repeating
 * layers that leave the screen are moved behind the row and, on the ground and underground layers,
 * given a new random sprite. Index 1 of layers drives progressPercentage, and index 2 sets the
 * speed for ground objects and pickups and the tile width for ScrollToLevel. The order of the
 * layers array therefore matters.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGManager : MonoBehaviour
{
    [System.Serializable]
    public struct LayerData
    {
        public string name;
        public GameObject layerObject;
        public Vector3 speed;
        public float width;
        public bool repeat;
        public float endPosition;
    }
    public LayerData[] layers;
    public Sprite[] groundSprites;
    /// <summary>
    /// Starts at 0, so with more than one ground sprite the first reroll can never pick index 0.
    /// </summary>
    private int lastGroundSprite;
    public Sprite[] undergroundSprites;
    private int lastUndergroundSprite;

    public GameObject groundObjects;

    public bool scrolling = true;
    public bool end;
    public float speedMultiplier = 1;

    public float progressPercentage;

    /// <summary>
    /// The x of layers[1] when Start runs; progressPercentage is measured from it.
    /// </summary>
    private float startingOffset;
    private float targetOffset;

    void Start()
    {
        startingOffset = layers[1].layerObject.transform.position.x;
    }

    void Update()
    {
        if (!scrolling)
            return;

        for(int i = 0; i < layers.Length; i++)
        {
            if(!layers[i].repeat)
            {
                // Reaching the end on any non-repeating layer halts scrolling and returns at once,
                // so later layers, ground objects and pickups do not move on that frame.
                if (layers[i].layerObject.transform.position.x < layers[i].endPosition)
                {
                    scrolling = false;
                    end = true;
                    return;
                }
            }


            layers[i].layerObject.transform.position -= layers[i].speed * speedMultiplier * Time.deltaTime;

            // Example: starting x 0, end -100, current -25 gives 25 / 100 = 0.25.
            progressPercentage = Mathf.Abs(layers[1].layerObject.transform.position.x - startingOffset) / Mathf.Abs(layers[1].endPosition - startingOffset);

            for (int o = 0; o < layers[i].layerObject.transform.childCount; o++)
            {
                if (layers[i].repeat)
                {
                    // A child counts as off-screen once its world x is below -20.
                    if(layers[i].layerObject.transform.GetChild(o).transform.position.x < -20)
                    {
                        if (layers[i].name == "Ground")
                        {
                            int r = Random.Range(0, groundSprites.Length);
                            // Rerolls until the sprite differs from the previous one, unless
                            // there is only one ground sprite.
                            while (r == lastGroundSprite && groundSprites.Length > 1)
                                r = Random.Range(0, groundSprites.Length);
                            lastGroundSprite = r;
                            layers[i].layerObject.transform.GetChild(o).GetComponent<SpriteRenderer>().sprite = 
                                groundSprites[r];
                        }
                        else if (layers[i].name == "Underground")
                        {
                            int r = Random.Range(0, undergroundSprites.Length);
                            while (r == lastUndergroundSprite && undergroundSprites.Length > 1)
                                r = Random.Range(0, undergroundSprites.Length);
                            lastUndergroundSprite = r;
                            layers[i].layerObject.transform.GetChild(o).GetComponent<SpriteRenderer>().sprite =
                                undergroundSprites[r];
                        }

                        // Jumps the child right by the full row length, for example 3 tiles of
                        // width 10 gives +30, which puts it behind the last tile when tiles sit
                        // width apart.
                        layers[i].layerObject.transform.GetChild(o).transform.position += Vector3.right * layers[i].width * layers[i].layerObject.transform.childCount;
                    }
                }
            }
        }



        // Ground objects and every PickUp scroll at layer 2's speed, so they stay fixed against
        // that layer.
        groundObjects.transform.position -= layers[2].speed * speedMultiplier * Time.deltaTime;
        foreach(PickUp o in GameObject.FindObjectsOfType<PickUp>())
        {
            o.transform.position -= layers[2].speed * speedMultiplier * Time.deltaTime;
        }
        foreach (Enemy o in GameObject.FindObjectsOfType<Enemy>())
        {
            // Grounded enemies get an extra leftward drift of (speedMultiplier - 1) units per
            // second: none at 1, one unit per second at 2.
            if (!o.isFlying)
                o.transform.position += Vector3.left * (speedMultiplier - 1) * Time.deltaTime;
        }
    }

    public void ScrollToLevel(int level)
    {
        // Example: width 20 and level 3 shift children 40 units left; level 1 gives no shift.
        Vector3 offset = Vector3.left * layers[2].width * (level - 1);

        for (int i = 0; i < layers.Length; i++)
        {
            if (i == 3) //This layer is always static
                continue;

            // Moves the layer by one frame's worth of its base speed; speedMultiplier is not
            // applied here.
            layers[i].layerObject.transform.position -= layers[i].speed * Time.deltaTime;

            for (int o = 0; o < layers[i].layerObject.transform.childCount; o++)
            {
                layers[i].layerObject.transform.GetChild(o).transform.position += offset;
            }
        }

        scrolling = true;
    }
}
