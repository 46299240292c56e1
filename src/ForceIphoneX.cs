/*
 * Gives the attached camera a centred 9:16 viewport while the component is enabled and restores
 * the full-screen viewport when it is disabled.
 */
using UnityEngine;

public class ForceIphoneX : MonoBehaviour
{
    private void OnEnable()
    {
	    float targetaspect = 9.0f / 16.0f;
	    float windowaspect = (float)Screen.width / (float)Screen.height;
	    // Worked example: at 1125x2436, windowaspect is about 0.462 and scaleheight about 0.821,
	    // so the height becomes 0.821 with y about 0.090, leaving bars above and below. At
	    // 1536x2048, scaleheight is about 1.333, giving a width of 0.75 with x 0.125. An exact
	    // 9:16 screen takes the else branch and stays full screen.
	    float scaleheight = windowaspect / targetaspect;
	    Camera camera = GetComponent<Camera> ();
         
	    if (scaleheight < 1.0f) {
		    Rect rect = camera.rect;
		    rect.width = 1.0f;
		    rect.height = scaleheight;
		    rect.x = 0;
		    rect.y = (1.0f - scaleheight) / 2.0f;                      
		    camera.rect = rect;
	    } else {
		    float scalewidth = 1.0f / scaleheight;
		    Rect rect = camera.rect;
		    rect.width = scalewidth;
		    rect.height = 1.0f;
		    rect.x = (1.0f - scalewidth) / 2.0f;
		    rect.y = 0;                            
		    camera.rect = rect;
	    }
    }

    /// <summary>
    /// Resets the viewport to the whole screen so other uses of this camera are unaffected.
    /// </summary>
    void OnDisable()
    {
	    Camera camera = GetComponent<Camera> ();         
        Rect rect = camera.rect;
		rect.width = 1.0f;
		rect.height = 1.0f;
		rect.x = 0;
		rect.y = 0.0f;      
		camera.rect = rect;
    }
}
