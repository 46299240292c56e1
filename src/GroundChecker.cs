/*
 * Keeps the static PlayerMove.isGround flag in step with contact against an object named "floorC":
 * true on enter and on every stay frame, false on exit.
 */
using UnityEngine;

public class GroundChecker : MonoBehaviour 
{
	void OnTriggerEnter2D(Collider2D other)
	{
        if(other.name == "floorC"){
			PlayerMove.isGround = true;
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if(other.name == "floorC"){
			PlayerMove.isGround = true;
		}
    }

    void OnTriggerExit2D(Collider2D other)
	{
		if(other.name == "floorC"){
			PlayerMove.isGround = false;
		}
	}
}
