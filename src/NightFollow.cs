/*
 * Follows the player object taken from GamePlayBH, staying 2 units above it during Play and
 * keeping its own z.
 */
using UnityEngine;

public class NightFollow : MonoBehaviour 
{
	Transform target;
    GameManager gm;

    void Awake()
    {
        gm = GameManager.Instance;
        target = GamePlayBH.instance.playerGO.transform;
    }

	void Update()
    {
        if (gm.gameState == GameState.Play)
        {
            transform.position = new Vector3(target.position.x, (target.position.y + 2f), transform.position.z);
        }
	}

}
