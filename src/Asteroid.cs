/*
 * Moves an object from the sunrise transform to the sunset transform over journeyTime seconds
 * along a spherical path. On arrival it restarts the trip with both endpoints moved to a new
 * random height.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    public Transform sunrise, sunset;
    private float startTime;
    public float journeyTime = 1.0f;


// Use this for initialization
void Start () {
        startTime = Time.time;
}

// Update is called once per frame
void Update () {
        if (transform.position != sunset.position)
        {
            var start = sunrise.position;

            // Fraction of the trip elapsed: with journeyTime 1 and 0.5 s gone it is 0.5. Slerp
            // clamps values past 1, so the object lands on sunset and the else branch fires next
            // frame.
            var fracComplete = (Time.time - startTime) / journeyTime;

            transform.position = Vector3.Slerp(start, sunset.position, fracComplete);
        }
        else
        {
            RestartAsteroid();
        }

    }

    void RestartAsteroid()
    {
        // Particles are stopped before the teleport and replayed after it.
        var listParticles = gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach(var part in listParticles)
        {
            part.Stop();
        }

        startTime = Time.time;

        Vector3 vecPos = sunrise.position;
        // The integer overload excludes the maximum, so the start height is 3 to 9 and the end
        // height is 6 lower, from -3 to 3.
        int pos = Random.Range(3, 10);
        vecPos.y = pos;
        sunrise.position = vecPos;
        transform.position = sunrise.position;

        vecPos = sunset.position;
        vecPos.y = pos - 6;
        sunset.position = vecPos;

        foreach (var part in listParticles)
        {
            part.Play();
        }
    }
}
