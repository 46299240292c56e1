/*
 * Costs a life while the ball rests on this floor during Play, unless an object tagged Inmunidad
 * exists.
 */
using UnityEngine;

public class FloorScript : MonoBehaviour 
{
	GameManager gm;
	
	void Start()
	{	
		gm = GameManager.Instance;
	}
	
	void OnCollisionStay2D(Collision2D col)
	{
		if (GameObject.FindWithTag("Inmunidad")==null)
		{
			if (col.collider.tag=="Ball" && gm.gameState==GameState.Play)
			{
				gm.SetGameState(GameState.LostLife);
			}
		}
	}
}
