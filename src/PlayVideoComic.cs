/*
 * On Awake, plays MotionComic_Audio.mp4 full screen over black; any input cancels it.
 */
using UnityEngine;

public class PlayVideoComic : MonoBehaviour
{
    void Awake()
    {
        Handheld.PlayFullScreenMovie("MotionComic_Audio.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
    }


}
