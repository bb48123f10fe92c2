/*
 * Scrollable policy panel that counts as shown only while its local x is exactly 0; Toggle moves
 * it between that spot and disabledPosition and returns true when it becomes shown, and drag
 * scrolling only runs while shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicy : MonoBehaviour {
    
    private bool scrolling;
    private float pointOfTouchY;
    private float mousePositionY;

    public Vector3 disabledPosition;

    public Text text;
    public GameObject button;

    private bool initialized;
    private Transform transformCanvas;

    
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(transform.localPosition.x == 0)
        {
            mousePositionY = Input.mousePosition.y;

            if (Input.GetMouseButtonDown(0))
            {
                scrolling = true;
                // Storing the press point and refreshing it each frame makes scrolling follow the
                // pointer's per-frame movement: 50 pixels up moves the panel 0.5 units up.
                pointOfTouchY = mousePositionY;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                scrolling = false;
            }

            if (scrolling)
            {
                transform.position += Vector3.up * (mousePositionY - pointOfTouchY) * 0.01f;
                pointOfTouchY = mousePositionY;
                // World y is kept in 0 to 9; the clamp replaces the whole position, so x and z
                // also become 0.
                if (transform.position.y < 0)
                {
                    transform.position = Vector3.zero;
                }
                else if (transform.position.y > 9)
                {
                    transform.position = Vector3.up * 9;
                }
            }
        }
	}

    public bool Toggle()
    {
        if(transform.localPosition.x == 0)
        {
            transform.localPosition = disabledPosition;
            return false;
        }
        else
        {
            transform.localPosition = Vector3.zero;
            return true;
        }
    }
}
