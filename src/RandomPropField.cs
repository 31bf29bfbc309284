/*
 * Fills a WorldSection with rows of props on an integer tile grid. Each row lies one gridSize
 * further along z. It holds between min and max props on distinct x tiles, each named by a fresh
 * SequenceProducer expansion of axiom. Free tiles for the row are tracked in a TileRangeSet. With
 * spacedOut, each pick blocks its neighbours, and the next row starts with the previous row's
 * tiles and neighbours blocked. Previous-section fields with the same axiom block the first row
 * the same way, through the props array, which TearDown also uses to return every prop.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomPropField : MonoBehaviour 
{
    public bool spacedOut = true;

    public string axiom;
    public int min;
    public int max;
    public int gridSize = 2;
    public bool snapToGround;

    private BoxCollider areaBox;
    private WorldSection section;
    private bool attached;
    private GameObject[] props;
    /// <summary>
    /// Free tiles stored as sorted, disjoint, inclusive min/max pairs flattened into one list.
    /// total is the number of integers they cover.
    /// </summary>
    private class TileRangeSet
    {
        List<int> ranges;
        public int total;

        public TileRangeSet(int min, int max)
        {
            Debug.Assert(min <= max);
            ranges = new List<int>(8);
            ranges.Add(min);
            ranges.Add(max);
            total = (max - min + 1);
        }

        /// <summary>
        /// Cuts the inclusive span min..max out of every range it overlaps, trimming, deleting or
        /// splitting ranges and subtracting the removed count from total.
        /// </summary>
        public void Remove(int min, int max)
        {
            for (int i = 0; i < ranges.Count; i += 2)
            {
                int curMin = ranges[i];
                int curMax = ranges[i + 1];

                // Ranges are sorted, so once the span ends before the current range, no later
                // range can overlap it.
                if (max < curMin)
                    break;

                if (min > curMax)
                    continue;

                if (min <= curMin)
                {
                    if (max >= curMax)
                    {
                        ranges.RemoveRange(i, 2);
                        // Steps back so the loop revisits the index that now holds the next pair.
                        i -= 2;
                        total -= (curMax - curMin + 1);
                        continue;
                    }
                    else
                    {
                        ranges[i] = (max + 1);
                        total -= (max - curMin + 1);
                        continue;
                    }
                }
                else
                {
                    if (max >= curMax)
                    {
                        ranges[i + 1] = (min - 1);
                        total -= (curMax - min + 1);
                        continue;
                    }
                    else
                    {
                        // Splits one range in two. Example: {0..8} with Remove(3,5) becomes {0..2,
                        // 6..8} and total drops from 9 to 6; i skips the new pair.
                        ranges.Insert(i + 1, (min - 1));
                        ranges.Insert(i + 2, (max + 1));
                        i += 2;
                        total -= (max - min + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index-th free tile by walking the ranges in order. Example: in {0..2, 6..8},
        /// index 4 skips three tiles and lands on 7.
        /// </summary>
        public int GetTile(int index)
        {
            Debug.Assert(index >= 0 && index < total);
            for (int i = 0; i < ranges.Count; i += 2)
            {
                int curMin = ranges[i];
                int curMax = ranges[i + 1];
                int count = (curMax - curMin + 1);
                if (index < count)
                {
                    return curMin + index;
                }
                index -= count;
            }
            Debug.Assert(false, "should be unreachable");
            return -1;
        }
    }

    private void Awake()
    {
        Debug.Assert(!string.IsNullOrEmpty(axiom));
        if (RandomProp.rules == null)
        {
            RandomProp.rules = GenerationRules.FromResource("prop_rules");
        }

        section = GetComponentInParent<WorldSection>();
        Debug.Assert(section != null);

        areaBox = GetComponent<BoxCollider>();
    }

    private void TearDown()
    {
        // Requires that Generate ran since the last teardown; props is cleared afterward.
        Debug.Assert(props != null);
        foreach (GameObject prop in props)
        {
            WorldBuilder.instance.DespawnProp(prop);
        }
        props = null;
        attached = false;
    }

    void OnEnable()
    {
        // attached stays set until TearDown, so re-enabling a live field does not register
        // callbacks twice.
        if (attached)
            return;
        attached = true;

        section.OnTearDown(TearDown);
        section.OnGenerate(Generate);
    }

    void Generate(System.Random rng)
    {
        SequenceProducer producer = new SequenceProducer(RandomProp.rules, axiom, rng);

        Vector3 origin;
        int rangeMin, rangeMax;
        float limit;
        int size;
        if (areaBox != null)
        {
            origin = areaBox.bounds.min;
            // The grid starts one unit in from the box's minimum corner on x and z.
            origin.x += 1;
            origin.z += 1;

            rangeMin = 0;
            // Example: a box 10 wide with gridSize 2 gives RoundToInt(8) / 2 = 4, so tiles 0..4
            // sit at x offsets 0 to 8. A box 20 deep gives 10 rows.
            rangeMax = Mathf.RoundToInt(areaBox.bounds.size.x - gridSize) / gridSize;

            limit = areaBox.bounds.size.y;
            size = Mathf.RoundToInt(areaBox.bounds.size.z) / gridSize;
        }
        else
        {
            origin = transform.position;
            origin.z += 1;

            // Without a box, tiles -3..5 around the transform are used, with one row per section
            // step.
            rangeMin = -3;
            rangeMax = 5;

            limit = 4;
            size = section.sectionSteps;
        }

        TileRangeSet tileRange = new TileRangeSet(rangeMin, rangeMax);

        // Props of the previous section's same-axiom fields block tiles in the first row. Props
        // more than one gridSize behind origin are skipped.
        if (spacedOut && section.previous != null)
        {
            RandomPropField[] fieldSet = section.previous.GetComponentsInChildren<RandomPropField>();
            foreach (RandomPropField field in fieldSet)
            {
                if (axiom != field.axiom)
                {
                    continue;
                }

                foreach (GameObject prop in field.props)
                {
                    Vector3 offset = (prop.transform.position - origin);
                    if (offset.z < -gridSize)
                        continue;

                    int cornerTile = Mathf.RoundToInt(offset.x / gridSize);
                    tileRange.Remove(cornerTile - 1, cornerTile + 1);
                }
            }
        }

        List<GameObject> finishedProps = new List<GameObject>();
        int steps = 0;
        // When max is not above min, every row gets exactly min props.
        bool exactCount = (max <= min);
        while (true)
        {
            List<GameObject> stepProps = new List<GameObject>();
            // The upper bound of Next is exclusive, so max + 1 lets a row hold max props.
            int countForThisStep = exactCount ? min : rng.Next(min, max + 1);
            for (int k = 0; k < countForThisStep; k++)
            {
                // The row ends early once no free tile remains.
                if (tileRange.total <= 0)
                {
                    break;
                }

                int rand = rng.Next(tileRange.total);

                int tile = tileRange.GetTile(rand);
                if (spacedOut)
                {
                    // With spacedOut, a pick removes itself and both neighbours; picking 3 removes
                    // 2..4.
                    tileRange.Remove(tile - 1, tile + 1);
                }
                else
                {
                    tileRange.Remove(tile, tile);
                }

                string propName = producer.GetNextSymbol();
                // Resetting after each symbol gives every prop its own expansion of the axiom,
                // drawing from the same rng.
                producer.Reset(axiom, rng);

                // Here "+" means no turn, while in RandomProp it means a random quarter turn.
                // Names without a prefix get a random quarter turn below.
                bool noTurn = propName.StartsWith("+");
                bool randomRot = propName.StartsWith("*");

                if (noTurn || randomRot)
                    propName = propName.Substring(1);

                GameObject propObject = WorldBuilder.instance.GetProp(propName);

                propObject.transform.SetParent(transform);

                Vector3 pos = origin + new Vector3(tile * gridSize, 0, (float)steps * gridSize);

                RaycastHit info;
                if (snapToGround)
                {
                    // This probe has no layer mask, so any collider within limit can set the
                    // height.
                    if (Physics.Raycast(pos + Vector3.up * limit, -Vector3.up, out info, limit))
                    {
                        pos.y = info.point.y;
                    }
                }

                propObject.transform.position = pos;

                if (noTurn)
                {
                    propObject.transform.localEulerAngles = Vector3.zero;
                }
                else if (randomRot)
                {
                    propObject.transform.localEulerAngles = new Vector3(0, (float)rng.NextDouble() * 360f, 0);
                }
                else
                {
                    propObject.transform.localEulerAngles = new Vector3(0, rng.Next(4) * 90, 0);
                }
                stepProps.Add(propObject);

                propObject.SetActive(true);
            }
            finishedProps.AddRange(stepProps);

            // At least one row is always produced, even when size is 0 or less.
            if (++steps >= size)
                break;

            // Each row starts with a full range. With spacedOut, the tiles just used and their
            // neighbours are blocked again.
            tileRange = new TileRangeSet(rangeMin, rangeMax);
            if (!spacedOut)
                continue;
            foreach (GameObject prop in stepProps)
            {
                Vector3 offset = (prop.transform.position - origin);
                int cornerTile = Mathf.RoundToInt(offset.x / gridSize);
                tileRange.Remove(cornerTile - 1, cornerTile + 1);
            }
        }
        props = finishedProps.ToArray();
    }
}
