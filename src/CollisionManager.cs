/*
 * Turns collisions of a vehicle body into Crash calls on the parent Vehicle. A hit on anything
 * under a VehicleTraffic crashes both vehicles at once. Any other hit starts a coroutine that
 * compares the body's velocity before the hit and three frames later, and crashes only if the loss
 * exceeds the vehicle's threshold.
 */
using UnityEngine;
using System.Collections;

public class CollisionManager : MonoBehaviour
{
    Rigidbody rBody;
    Vehicle myVehicle;

    // Use this for initialization
    void Awake()
    {
        rBody = GetComponent<Rigidbody>();
        myVehicle = GetComponentInParent<Vehicle>();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored while the vehicle has no driver.
        if (myVehicle.myDriver == null)
        {
            return;
        }

        ContactPoint contact = collision.contacts[0];
        // Only the first contact is used; the rotation turns world up onto the contact normal.
        Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);

        VehicleTraffic traffic = collision.transform.gameObject.GetComponentInParent<VehicleTraffic>();

        if (traffic != null)
        {
            traffic.Crash();
            myVehicle.Crash(contact.point, rot, false, false);
            return;
        }

        // Apply impulse to get the change in velocity
        StartCoroutine(OnImpulse(contact.point, rot));
    }

    IEnumerator OnImpulse(Vector3 pos, Quaternion rot)
    {
        Vector3 initialVelocity = rBody.velocity;
        // The three frame waits give the physics response time to show up in the velocity.
        yield return null;
        yield return null;
        yield return null;

        Vector3 newVelocity = rBody.velocity;
        // The difference is a vector, so a sideways deflection also counts: 20 m/s forward
        // becoming 5 m/s gives a loss of 15.
        Vector3 velocityDiff = initialVelocity - newVelocity;

        if (velocityDiff.magnitude > myVehicle.crashVelocityLossMin)
        {
            myVehicle.Crash(pos, rot, false, false);
        }
    }
}
