/*
 * A physics prop that can start asleep. On contact with a Player-tagged object, it stops colliding
 * with the first collider found on that object or its children.
 */
using UnityEngine;

public class DisableCollisionWithOther : MonoBehaviour
{
    public bool startAsleep = true;

    // Use this for initialization
    void Awake()
    {
        if (startAsleep)
        {
            GetComponent<Rigidbody>().Sleep();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Physics.IgnoreCollision(collision.gameObject.GetComponentInChildren<Collider>(), GetComponent<Collider>());
        }
    }
}
