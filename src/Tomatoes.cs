/*
 * Acts only as a timer: it runs a linear 1-to-0 countdown on the time object over timeWait
 * seconds, then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tomatoes : MonoBehaviour
{
	public float timeWait;
	public GameObject time;

	void Start()
	{
		StartCoroutine("setTomatoes");

		iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", timeWait, "easetype", "linear", "onupdate", "SetNewValue"));
	}

	IEnumerator setTomatoes()
	{
		yield return new WaitForSeconds(timeWait);
		Destroy(this.gameObject);
	}
}
