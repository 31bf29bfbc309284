using UnityEngine;

/// <summary>
/// Keeps this object at a fixed offset from another object found by name
/// </summary>
public class OffsetFromOtherTransform : MonoBehaviour
{
    public string otherName = string.Empty;
    public Vector3 offset;

    private Transform target;
    private Transform xform;
    private bool targetFound = false;

    void Awake()
    {
        xform = transform;
    }

    void Start()
    {
        GameObject tgt = GameObject.Find(otherName);
        if (tgt != null)
        {
            target = tgt.transform;
            targetFound = true;
        }
    }

    void Update()
    {
        if (!targetFound)
        {
            //Find target object
            GameObject tgt = GameObject.Find(otherName);
            if (tgt != null)
            {
                target = tgt.transform;
                targetFound = true;
            }
            return;
        }
        xform.position = target.position + offset;
    }
}
