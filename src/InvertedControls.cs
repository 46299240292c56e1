/*
 * Sets PlayerMove.direction to -1 for timeWait seconds while a 1-to-0 countdown runs on the time
 * object, then sets it to 1 and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InvertedControls : MonoBehaviour
{
	public float timeWait;
	public GameObject time;
	void Start()
	{
		StartCoroutine("invertControls");

		iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", timeWait, "easetype", "linear", "onupdate", "SetNewValue"));
	}

	IEnumerator invertControls()
	{
		PlayerMove.direction = -1;
		yield return new WaitForSeconds(timeWait);
		PlayerMove.direction = 1;

		Destroy(this.gameObject);
	}
}
