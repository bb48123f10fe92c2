/*
 * Floating text label: it attaches itself to a canvas, rises at moveSpeed until fadeCD runs out,
 * then moves at half speed while its alpha drops at fadeSpeed per second, and destroys itself once
 * fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovingText : MonoBehaviour {

    public Canvas canvas;
    public string text;
    public int textSize = 15;
    public bool isMoving = true;
    public float moveSpeed = 1f;
    public float fadeSpeed = 1f;
    public float fadeCD = 0.3f;

    private Text textUI;
    public Color color;
    private float colorAlpha;
    private Vector3 moveVector;

    // Use this for initialization
    void Start () {
        transform.SetParent(canvas.transform);
        // The label's Text must be the first child of this object.
        textUI = transform.GetChild(0).GetComponent<Text>();
        textUI.text = text;
        textUI.color = color;
        textUI.fontSize = textSize;
        transform.GetComponent<RectTransform>().localScale = Vector3.one;
        moveVector = new Vector3(0, moveSpeed, 0);
    }
	
	// Update is called once per frame
	void Update () {
		if(isMoving && textUI)
        {
            transform.position += moveVector * Time.deltaTime;
        }
        if(fadeCD > 0f)
        {
            fadeCD -= Time.deltaTime;
            if(fadeCD <= 0f)
            {
                moveVector *= 0.5f;
            }
        }
        else
        {
            // With alpha 1 and fadeSpeed 1, the label disappears about one second after the delay
            // ends; it keeps moving during the fade.
            color = new Color(color.r, color.g, color.b, color.a - fadeSpeed * Time.deltaTime);
            if(color.a <= 0f)
            {
                Destroy(gameObject);
            }
            else
            {
                if (textUI)
                    textUI.color = color;
            }
            
        }
    }
}
