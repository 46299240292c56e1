/*
 * Static score counters; ExpandColliders adds 1 or 2 to currentScore per header.
 */
using UnityEngine;

public class Score 
{
	public static int currentScore;
	public static int highScore;
}
