/*
 * In each LateUpdate, which runs after every Update, this snaps this object's world position
 * and/or rotation to the target's, as the two flags select.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{
    public Transform target;
    Transform xForm;

    public bool copyRotation = true;
    public bool copyPosition = true;

    void Awake()
    {
        xForm = transform;
    }

    void LateUpdate()
    {
        if (copyPosition)
        {
            xForm.position = target.position;
        }

        if (copyRotation)
        {
            xForm.rotation = target.rotation;
        }
    }
}
