using UnityEngine;

public class CameraSetup : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Camera cam = Camera.main;
        // Widens the vertical view only on screens narrower than about 16:9; wider screens keep
        // the scene's own orthographic size.
        if(cam.aspect < 1.7f)
        {
            cam.orthographicSize = 5.98f;
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
