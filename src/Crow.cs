/*
 * A pooled crow that flies straight ahead at a fixed speed and hands itself back to CrowSpawner
 * after flightTime. Each enable restores its local start position, aims it at a randomized point
 * above and ahead, sets an expiry time and takes the next pitch from a cycle that all crows share
 * through the static index.
 */
using UnityEngine;

public class Crow : MonoBehaviour
{
    public float flightSpeed = 3;
    public float flightHeight = 5;
    public float zOffset = 15;
    public float flightTime = 5;

    Transform xForm;
    Vector3 targetVector;
    Vector3 localStartPosition;
    float disableTime;

    Transform parent;
    AudioSource voice;

    // Set Picches (Chaos Scene)
    float[] cawPitches = {0.7f, 1.3f, 1.0f, 1.3f};
    static int cawIndex = 0;

    void Awake()
    {
        xForm = transform;
        parent = xForm.parent;
        if (parent != null)
        {
            // The start position is stored only when the crow has a parent, so re-enabling a
            // pooled crow puts it back where it sat.
            localStartPosition = xForm.localPosition;
        }

        voice = GetComponentInChildren<AudioSource>();
    }


    void OnEnable()
    {
        if (parent != null)
        {
            xForm.localPosition = localStartPosition;
        }

        // Random.Range with ints excludes its maximum, so x is a whole number from -10 to 9 and
        // the height offset runs from -5 to 4.
        targetVector.x = Random.Range(-10, 10);
        targetVector.y = xForm.position.y + flightHeight + Random.Range(-5, 5);
        targetVector.z = xForm.position.z + zOffset;
        xForm.rotation = Quaternion.LookRotation(targetVector - xForm.position);
        disableTime = Time.time + flightTime;

        // Set Caw Pitch and rotate values
        voice.pitch = cawPitches[cawIndex];
        // Because the index is static, successive crows of any instance get pitches 0.7, 1.3, 1.0,
        // 1.3 and then repeat.
        ++cawIndex;
        if (cawIndex == cawPitches.Length)
        {
            cawIndex = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > disableTime)
        {
            CrowSpawner.instance.ReleaseCrow(gameObject);
        }

        // Movement still runs in the frame the crow is released.
        xForm.Translate(Vector3.forward * flightSpeed * Time.deltaTime);
    }
}
