/*
 * Starts the shadow 0.4 below and 0.1 behind the player, then follows only the player's x, keeping
 * its own y and z.
 */
using UnityEngine;

public class ShadowPlayer : MonoBehaviour {

    public Transform player;

	void Start()
	{
		transform.position = new Vector3 (player.position.x, player.position.y-0.4f, player.position.z+0.1f);
	}

	void Update()
	{
		transform.position = new Vector3 (player.position.x, transform.position.y, transform.position.z);
	}
}
