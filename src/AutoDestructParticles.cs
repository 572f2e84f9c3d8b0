using UnityEngine;

public class AutoDestructParticles : MonoBehaviour
{
    public GameObject[] additionalObjects;
    public float maxAdditionalTime = 5.0f;

    float startTime = -1.0f;

    void LateUpdate()
    {
        // Make the initial time equal to the start of the application, not 0, if we're loading a level in during run time
        if (startTime == -1.0f)
            startTime = Time.time;

        // Objects outlive the system duration until particles die, but never past duration plus
        // maxAdditionalTime.
        if (Time.time - startTime > GetComponent<ParticleSystem>().duration)
        {
            if (!GetComponent<ParticleSystem>().IsAlive() || Time.time - startTime > GetComponent<ParticleSystem>().duration + maxAdditionalTime)
            {
                Destroy(gameObject);

                foreach (GameObject go in additionalObjects)
                    Destroy(go);
            }
        }
    }
}
