/*
 * Steps this particle system on unscaled time whenever timeScale drops below 0.01.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour 
{	
	void Update ()
    {
	    if(Time.timeScale < 0.01f)
	    {
		    GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
	    }
	}
}
