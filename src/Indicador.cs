/*
 * Keeps a blinking, rocking marker fixed to the BossSpawner's triggerDown child, 10.64 units lower
 * on z. On enable it records its scale and starts a four-step iTween loop of rotation and scaling.
 * It also starts a 0.5 s on/off blink through Invoke, which OnDestroy cancels.
 */
using UnityEngine;

public class Indicador : MonoBehaviour 
{
	private Vector3 cScale;	
		
	void OnEnable()
	{
		transform.position=new Vector3(GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.x,
			GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.y,
			GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.z-10.64f);
		cScale = gameObject.transform.localScale;
		ScaleRotation ();
		Aparece ();
	}
	
	void ScaleRotation()
	{		
		// The steps are chained by delays of 0, 1, 2 and 3 s. The marker tilts to -30 while
		// shrinking to 80%, returns to 0 at full size, tilts to 30 while shrinking again, then
		// returns. The last rotation's oncomplete restarts the cycle.
		iTween.RotateTo (gameObject, iTween.Hash("z", -30,"time",1.0f));
		iTween.ScaleTo (gameObject, iTween.Hash("x", cScale.x * 0.8f, "y", cScale.y * 0.8f,
			"time",1.0f));
		iTween.RotateTo (gameObject, iTween.Hash("z", 0,"time",1.0f,"delay",1.0f));		
		iTween.ScaleTo (gameObject, iTween.Hash("x", cScale.x, "y", cScale.y, 
			"time",1.0f,"delay",1.0f));
		iTween.RotateTo (gameObject, iTween.Hash("z", 30,"time",1.0f,"delay",2.0f));		
		iTween.ScaleTo (gameObject, iTween.Hash("x", cScale.x * 0.8f, "y", cScale.y * 0.8f, 
			"time",1.0f,"delay",2.0f));	
		iTween.RotateTo (gameObject, iTween.Hash("z", 0,"time",1.0f,"delay",3.0f,"oncomplete","ScaleRotation"));		
		iTween.ScaleTo (gameObject, iTween.Hash("x", cScale.x,"y",cScale.y,
			"time",1.0f,"delay",3.0f));
	}
	
	void Desaparece()
	{
		GetComponent<SpriteRenderer>().enabled = false;
		Invoke("Aparece",0.5f);					
	}
	
	void Aparece()
	{
		GetComponent<SpriteRenderer>().enabled = true;
		Invoke("Desaparece",0.5f);				
	}

	void OnDestroy()
	{
		CancelInvoke("Aparece");
		CancelInvoke("Desaparece");
	}

	void Update()
	{
		transform.position=new Vector3(GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.x,
			GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.y,
			GameObject.FindWithTag("BossSpawner").transform.Find("triggerDown").transform.position.z-10.64f);
	}
}
