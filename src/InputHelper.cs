using System.Collections.Generic;
using UnityEngine;


#pragma warning disable 0618

public class InputHelper : MonoBehaviour
{
    private static TouchCreator lastFakeTouch;

	
	/// <summary>
	/// Uses Input.touches to return a list of Unity touch objects to track.
	/// </summary>
	public static List<Touch> GetTouches()
    {
		// New list each call; Touch is a struct, so callers get copies.
		List<Touch> myTouches = new List<Touch>();
		myTouches.AddRange(Input.touches);

		return myTouches;

    }
}
