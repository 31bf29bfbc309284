/*
 * A trigger that launches crows once per enable when an object tagged Player enters. It hides its
 * optional crow mesh. Then it either asks the spawner for one rate-limited crow at a single spawn
 * point, or spawns a crow immediately at each of several points. OnEnable re-arms it and shows the
 * mesh again.
 */
using UnityEngine;

public class CrowTrigger : MonoBehaviour
{
    /// <summary>
    /// If we Have more then 1 spawn point, spawn them all instantly.
    /// </summary>
    public Transform[] spawnPoints;
    public GameObject crowMesh;

    bool spawned;

    void Awake()
    {
        // A child named Mesh, if present, replaces the crowMesh assigned in the inspector.
        Transform mesh = transform.Find("Mesh");
        if (mesh != null)
        {
            crowMesh = mesh.gameObject;
        }
    }

    void OnEnable()
    {
        if (crowMesh != null)
        {
            crowMesh.SetActive(true);
        }

        spawned = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (!spawned)
            {
                if (crowMesh != null)
                {
                    crowMesh.SetActive(false);
                }

                // With one point the spawner's delay may skip the spawn, yet spawned is still set,
                // so this trigger won't try again until it is re-enabled.
                if (spawnPoints.Length <= 1)
                {
                    CrowSpawner.instance.SpawnCrow(spawnPoints[0].position);
                }
                else
                {
                    for (int i = 0; i < spawnPoints.Length; i++)
                    {
                        CrowSpawner.instance.SpawnCrowImmediate(spawnPoints[i].position);
                    }
                }

                spawned = true;
            }
        }
    }
}
