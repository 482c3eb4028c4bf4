/*
 * Turns a hidden set of child rigid bodies into a one-shot debris burst. Awake hides the object
 * and caches every child Rigidbody. Explode detaches and shows the object, then pushes each body
 * outward and upward with random spin, unless simplified explosions are selected. Update counts a
 * timer down by Env.realTime.Delta and destroys the object when the timer ends.
 */
using UnityEngine;

public class ActorExplosionController : MonoBehaviour
{
    public float explosionForce = 1000.0f;
    public float timeAfterExplosion = 5.0f;

    private Rigidbody[] _rigidbodies;
    private float _timeToHideAfterExplosion = 0.0f;

    void Awake()
    {
        _timeToHideAfterExplosion = 0.0f;

        gameObject.SetActive(false);

        if (_rigidbodies == null)
        {
            _rigidbodies = GetComponentsInChildren<Rigidbody>(true);
        }
    }

    public void Explode()
    {
        if (Env.qualitySettings.Quality.currentQuality.simplifiedExplosions)
            return;

        gameObject.SetActive(true);

        transform.parent = null;

        foreach (Rigidbody r in _rigidbodies)
        {
            Vector3 forceDir = Random.onUnitSphere;
            // Adding 0.3 to the absolute vertical part keeps every push pointing upward before
            // normalizing; for example, a y of -0.5 becomes 0.8.
            forceDir.y = 0.3f + Mathf.Abs(forceDir.y); // y force
            forceDir.Normalize();

            r.AddForce(explosionForce * forceDir);
            r.AddTorque(explosionForce * Random.onUnitSphere);
        }

        // Update counts down only while this is positive, so until Explode is called the object is
        // never destroyed.
        _timeToHideAfterExplosion = timeAfterExplosion;
    }

    void Update()
    {
        if (_timeToHideAfterExplosion > 0.0f)
        {
            _timeToHideAfterExplosion -= Env.realTime.Delta;
            if (_timeToHideAfterExplosion <= 0.0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
