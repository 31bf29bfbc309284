/*
 * Hands out crows from the ObjectPool on this object and takes them back. SpawnCrow is
 * rate-limited by nextCrowTime, which is set to a random delay between the min and max rates after
 * each spawn. SpawnCrowImmediate ignores the limit but still pushes the next allowed time forward.
 */
using UnityEngine;

public class CrowSpawner : MonoBehaviour
{
    public static CrowSpawner instance;
    public float minSpawnDelayRate = 1;
    public float maxSpawnDelayRate = 5;

    ObjectPool crowPool;
    float nextCrowTime;

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Spawn and release calls need Start to have run, because the pool is fetched here.
        crowPool = GetComponent<ObjectPool>();
    }

    public void ReleaseCrow(GameObject crow)
    {
        crowPool.ReleaseObject(crow);
    }

    public void SpawnCrowImmediate(Vector3 position)
    {
        GameObject theCrow = crowPool.GetObject("Crow");
        theCrow.transform.position = position;
        theCrow.SetActive(true);
        // The float overload of Random.Range includes both ends, so the delay lies anywhere in
        // min..max.
        nextCrowTime = Time.time + Random.Range(minSpawnDelayRate, maxSpawnDelayRate);
    }

    public void SpawnCrow(Vector3 position)
    {
        if (Time.time >= nextCrowTime)
        {
            GameObject theCrow = crowPool.GetObject("Crow");
            theCrow.transform.position = position;
            theCrow.SetActive(true);
            nextCrowTime = Time.time + Random.Range(minSpawnDelayRate, maxSpawnDelayRate);
        }
    }
}
