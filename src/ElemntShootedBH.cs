/*
 * Makes a shot element cost the player a life on contact. It removes itself on touching the player
 * or floorC, unless it is tagged Dropped.
 */
using UnityEngine;

public class ElemntShootedBH : MonoBehaviour 
{
	//singleton
	GameManager gm;
			
		
	public void Awake()
	{
		gm= GameManager.Instance;
	}	
		
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Player"))
		{
			gm.SetGameState(GameState.LostLife);
			if (tag!="Dropped")
			{
				Destroy(this.gameObject);
			}
		}
		else
		{
			if (col.gameObject.name=="floorC")
			{
				if (tag!="Dropped")
				{
					Destroy(this.gameObject);
				}
			}
		}
	}
}
