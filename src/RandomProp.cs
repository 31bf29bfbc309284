/*
 * Places one prop inside a WorldSection when the section generates. The prefab name is the first
 * terminal symbol that a SequenceProducer expands from axiom using the shared prop_rules. An
 * optional leading character chooses how the prop is turned. On enable, the Generate and TearDown
 * callbacks are registered with the parent WorldSection. TearDown hands the first child back to
 * WorldBuilder and clears section, so the next enable registers again.
 */
using UnityEngine;

public class RandomProp : MonoBehaviour 
{
    /// <summary>
    /// Loaded once and shared through this static field with RandomPropField.
    /// </summary>
    public static GenerationRules rules;
    public float minScale = 1f;
    public float maxScale = 2f;
    public string axiom;
    public bool snapToGround;
    public bool randomScale;
    public Mesh gizmoMesh;

    private BoxCollider areaBox;
    public LayerMask LayerGround;

    private WorldSection section;
    private void Awake()
    {
        Debug.Assert(!string.IsNullOrEmpty(axiom));
        if(rules == null)
        {
            rules = GenerationRules.FromResource("prop_rules");
        }

        areaBox = GetComponent<BoxCollider>();
    }

    void OnEnable()
    {
        // A section that is still set means callbacks are already registered, which avoids a
        // double registration.
        if(section != null)
            return;

        section = GetComponentInParent<WorldSection>();
        if(section == null)
            return;

        section.OnTearDown( TearDown );
        section.OnGenerate( Generate );
    }

    void TearDown()
    {
        section = null;

        // Only the first child is returned, which is the prop that Generate parented here.
        if(transform.childCount == 0)
            return;

        GameObject obj = transform.GetChild(0).gameObject;
        WorldBuilder.instance.DespawnProp(obj);
    }

    void Generate( System.Random rng )
    {
        SequenceProducer producer = new SequenceProducer(rules, axiom, rng);

        string propName = producer.GetNextSymbol();

        Vector3 origin;
        Vector3 triangleNormal = Vector3.zero;
        float limit;
        // With a box, the origin is the box's lowest corner and the ground probe spans its height.
        // Without one, the origin is this transform and the probe spans 4 units.
        if(areaBox != null)
        {
            origin = areaBox.bounds.min;
            limit = areaBox.bounds.size.y;
        }
        else
        {
            origin = transform.position;
            limit = 4;
        }

        bool noTurn             = propName.StartsWith("|");
        bool randomRot          = propName.StartsWith("*");
        bool flip               = propName.StartsWith("-");
        bool alignToNormal      = propName.StartsWith("^");
        bool rotate90           = propName.StartsWith("+");

        // Only one prefix character is stripped. For example, "*rock" selects random rotation and
        // fetches "rock".
        if(noTurn || randomRot || flip || alignToNormal || rotate90)
            propName = propName.Substring(1);
            
        GameObject propObject = WorldBuilder.instance.GetProp(propName);

        propObject.transform.SetParent(transform);

        propObject.transform.localPosition = Vector3.zero;

        RaycastHit info;
        if(snapToGround)
        {
            // The ray starts limit units above origin and runs down limit units against
            // LayerGround only. On a miss, origin keeps its y and triangleNormal stays zero.
            if (Physics.Raycast(origin + Vector3.up * limit, -Vector3.up, out info, limit, LayerGround))
            {
                origin.y = info.point.y;
                triangleNormal = info.normal;
            }
        }

        propObject.transform.position = origin;

        if(alignToNormal)
        {
            // Turns the prop's current up toward the surface normal, then adds a random quarter
            // turn about its y axis.
            propObject.transform.rotation = Quaternion.FromToRotation(propObject.transform.up, triangleNormal);

            propObject.transform.Rotate(0, rng.Next(4) * 90f, 0);
        }

        // noTurn and randomRot overwrite the local angles outright. flip and rotate90 add to the
        // current rotation.
        if (noTurn) 
        {
            propObject.transform.localEulerAngles = Vector3.zero;
        } 
        else if (randomRot) 
        {
            propObject.transform.localEulerAngles = new Vector3(0, (float)rng.NextDouble() * 360f, 0);
        }
        else if(flip)
        {
            propObject.transform.Rotate(0, 180, 0);
        }
        else if(rotate90)
        {
            propObject.transform.Rotate(0, rng.Next(4) * 90f, 0);
        }
        
        if (randomScale) 
        {
            // Uniform scale: with min 1, max 2 and NextDouble 0.25, the scale is 1.25 on every
            // axis.
            propObject.transform.localScale = Vector3.one * (minScale + (float)rng.NextDouble() * (maxScale - minScale));
        }
        
        // The prop is activated only after it is parented, positioned, rotated and scaled.
        propObject.SetActive(true);
    }


}
