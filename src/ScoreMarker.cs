/*
 * Places a leaderboard name marker on the terrain of a world section and draws a line along the
 * ground beneath it. Setup parents the marker to the section and registers its destruction with
 * the section's teardown. Calc then snaps the marker to the ground and samples the surface on
 * either side for the line.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMarker : MonoBehaviour 
{
    public LayerMask layerMask;
    public float yBias = 0.25f;

    private Text displayText;

    void Awake() 
    {
        displayText = transform.Find("Canvas/UserMarker/Text").GetComponent<Text>();
    }

    public void Setup(WorldSection section, float zPos, string displayName) 
    {
        displayText.text = displayName;
        transform.SetParent(section.transform);
        section.OnTearDown(TearDown);
        transform.position = new Vector3(0.0f, 0.0f, zPos);
        Calc();
    }

    void TearDown() 
    {
        Destroy(gameObject);
    }

    void Calc() 
    {
        RaycastHit hit = new RaycastHit();
        // Casts from 1000 units above across a 2000-unit span. On a miss the marker stays at
        // height 0 and gets no ground line.
        if (!Physics.Raycast(transform.position + Vector3.up * 1000.0f, Vector3.down, out hit, 2000.0f, layerMask))
            return;

        transform.position = hit.point;

        LineRenderer lineRenderer = transform.Find("GroundLine").GetComponent<LineRenderer>();
        Vector3 center = transform.position;
        float[] heights = new float[17];
        bool[] onGround = new bool[17];
        int numVertices = 0;

        for (int i = 0; i < 17; ++i)
        {
            // Takes 17 samples spaced 2 units apart along x, running from +16 at i=0 to -16 at
            // i=16 and centred on the marker.
            Vector3 start = new Vector3(center.x + 2.0f * (8 - i), center.y + 100.0f, center.z);
            if (Physics.Raycast(start, Vector3.down, out hit, 200.0f, layerMask))
            {
                // Heights are relative to the marker, plus yBias to lift the line slightly off the
                // surface.
                heights[i] = hit.point.y - transform.position.y + yBias;
                onGround[i] = true;
                ++numVertices;
            }
        }

        // Only samples that hit become vertices, so a missed sample is skipped and its neighbours
        // are joined directly.
        lineRenderer.SetVertexCount(numVertices);

        int index = 0;
        for (int i = 0; i < 17; ++i)
        {
            if (onGround[i])
                lineRenderer.SetPosition(index++, new Vector3(2.0f * (8 - i), heights[i], 0.0f));
        }
    }
}
