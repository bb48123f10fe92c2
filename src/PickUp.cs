/*
 * A collectible whose shadow is detached and kept at a fixed height (y -3.85) under it. In the
 * "Garage" scene the shadow is destroyed instead. Otherwise the pickup is pushed to z 0.11.
 * MakeFlying runs Initialize first if Start has not yet done so.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PickUp : MonoBehaviour {

    public int amount;
    public GameObject flyingCoin;
    bool initialized;

    public GameObject shadow;

	// Use this for initialization
	void Start () {
        Initialize();

    }

    void Initialize()
    {


        if (SceneManager.GetActiveScene().name == "Garage")
        {
            shadow.transform.SetParent(null);
            Destroy(shadow);
        }
        else
        {
            shadow.transform.SetParent(null);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.11f);

        }

        initialized = true;

    }
	
	// Update is called once per frame
	void Update ()
    {
        // After Destroy, Unity's null check fails, so a destroyed shadow stops being updated.
        if (shadow != null)
        {
            shadow.transform.position = new Vector3(transform.position.x, -3.85f);
        }
	}

    public void MakeFlying()
    {
        if (!initialized)
            Initialize();
        Instantiate(flyingCoin, transform.position, Quaternion.identity);
    }

    void OnDestroy()
    {
        // The detached shadow is no longer a child, so it has to be destroyed along with the
        // pickup.
        if (shadow != null)
            Destroy(shadow);
    }
}
