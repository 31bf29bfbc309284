/*
 * Keeps a chain of pooled world sections extending ahead of a target transform. Awake sets up the
 * section and prop pools and a symbol sequence built from the rules resource. Start extends the
 * chain from the scene's StartSection, and each Update appends at most one section when the
 * chain's end is too close ahead and recycles at most one from the front when it falls too far
 * behind. Sections form a doubly linked list through previous and next.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class WorldBuilder : MonoBehaviour {
    public static WorldBuilder instance;

    public Transform target;

    public int minDistanceFromEnd = 140;
    public int minDistanceFromStart = 120;

    public int stepCount;

    private ObjectPool sectionsPool;
    private WorldSection firstSection;
    private WorldSection lastSection;

    private GenerationRules rules;
    private SequenceProducer sequence;
    private System.Random rng;
    private ObjectPool propsPool;

    private static string axiom = "Level";

    public GameObject GetProp(string propName) {
        return propsPool.GetObject(propName);
    }

    public void DespawnProp(GameObject prop) {
        propsPool.ReleaseObject(prop);
    }

    /// <summary>
    /// Only the SequenceProducer built in a later Awake sees the new axiom; an existing producer
    /// keeps the string it was given.
    /// </summary>
    public void SetAxiom(String newAxiom) {
        WorldBuilder.axiom = newAxiom;
    }
    void Awake() {
        instance = this;
        var prefabs = Resources.LoadAll<GameObject>("Sections");
        sectionsPool = (new GameObject {name = "Section_Pool"}).AddComponent<ObjectPool>();
        sectionsPool.Init(prefabs, true);

        rules = GenerationRules.FromResource("rules");
        rng = new System.Random();
        sequence = new SequenceProducer(rules, axiom, rng);

        var propPrefabs = Resources.LoadAll<GameObject>("Props");
        propsPool = (new GameObject { name = "Prop_Pool" }).AddComponent<ObjectPool>();
        propsPool.Init(propPrefabs, true);
    }

    void Start() {
        var startSection = GameObject.Find("StartSection").GetComponent<WorldSection>();

        lastSection = startSection;
        startSection.Generate(rng.Next());
        float t = target.position.z;

        while ((int)(lastSection.endPoint.position.z - t) < minDistanceFromEnd) {
            AddSection();
        }

        // The start section is left out of the recycled chain, so UpdateSections never releases it
        // and ForEachActiveSection never visits it.
        firstSection = startSection.next;

    }

    void AddSection() {
        // A leading "-" marks a section to be placed rotated 180 degrees about Y; the rest of the
        // symbol is the pool key.
        string s = sequence.GetNextSymbol();

        bool reversed = false;
        if (s.StartsWith("-")) {
            s = s.Substring(1);
            reversed = true;
        }

        GameObject sectionGameObject = sectionsPool.GetObject(s);
        // When the pool has nothing for the symbol, the chain is left unchanged.
        if(sectionGameObject == null) {
            return;
        }

        WorldSection newSection = sectionGameObject.GetComponent<WorldSection>();
        stepCount += newSection.sectionSteps;

        Debug.Assert(lastSection != null);

        Vector3 p = lastSection.GetEndPoint().position;
        if (reversed) {
            Vector3 v = newSection.endPoint.localPosition;
            // Rotating the local end point v by 180 degrees about Y gives (-v.x, v.y, -v.z), so
            // this lands the end point on p. Example: v = (0,0,20) and p = (0,0,100) put the
            // section at z 120, and GetEndPoint then reports its start point.
            newSection.xForm.position = p - new Vector3(-v.x, v.y, -v.z);
            newSection.xForm.localRotation = Quaternion.Euler(0, 180, 0);
        } else {
            newSection.xForm.position = p - newSection.startPoint.localPosition;
            newSection.xForm.localRotation = Quaternion.identity;
        }

        

        newSection.reversed = reversed;
        newSection.previous = lastSection;
        lastSection.next = newSection;
        lastSection = newSection;

        sectionGameObject.SetActive(true);
        newSection.Generate(rng.Next());
    }

    public void UpdateSections() {
        float t = target.position.z;

        float zlast = lastSection.GetEndPoint().position.z;
        int diff = (int)(zlast - t);
        if (diff < minDistanceFromEnd) {
            AddSection();
        }

        float zfirst = firstSection.GetEndPoint().position.z;
        var behindDist = t - zfirst;
        // Recycle order: deactivate, run teardown callbacks, unlink in both directions, then
        // return the object to the pool.
        if (behindDist > minDistanceFromStart) {
            var next = firstSection.next;
            firstSection.gameObject.SetActive(false);
            firstSection.TearDown();
            firstSection.next = null;
            next.previous = null;
            sectionsPool.ReleaseObject(firstSection.gameObject);
            firstSection = next;
        }
    }

    void Update() {
        if (target == null) {
           return;
        }

        UpdateSections();
    }
    
    public void ForEachActiveSection(Action<WorldSection> action) {
        Debug.Assert(action != null);
        var iter = firstSection;
        while (iter != null) {
            action(iter);
            iter = iter.next;
        }
    }

    public void LogCounts() {
        sectionsPool.LogCounts("sectionsPoolCounts");
        propsPool.LogCounts("propsPoolCounts");
    }
}
