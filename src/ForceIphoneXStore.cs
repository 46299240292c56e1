/*
 * Applies the same centred 9:16 camera viewport as ForceIphoneX, but only when the store calls
 * these public methods, because it has no enable or disable hooks. StoreBH narrows the camera when
 * it shows its coins or character canvas and restores it when returning to the main store canvas.
 */
using UnityEngine;

public class ForceIphoneXStore : MonoBehaviour
{
    public void OnEnableStore()
    {
	    float targetaspect = 9.0f / 16.0f;
	    float windowaspect = (float)Screen.width / (float)Screen.height;
	    // Below 1 the screen is narrower than 9:16, so the viewport's height shrinks. Above 1 the
	    // screen is wider, so its width shrinks to 1/scaleheight. For example, 1536x2048 gives a
	    // width of 0.75 centred at x 0.125.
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

    public void OnDisableStore()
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
