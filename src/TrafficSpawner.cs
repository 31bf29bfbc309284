/*
 * Keeps a pool with one instance per vehicle prefab. While spawning is true, it activates a random
 * inactive vehicle at the left or right start point after a random delay, up to maxActiveVehicles
 * at once. Each side's EndTrigger reports arrivals through EndTriggerReached, which frees the
 * slot. Enabling resets the pool and count, then restarts the coroutine with an immediate first
 * spawn.
 */
using UnityEngine;
using System.Collections;

public class TrafficSpawner : MonoBehaviour
{
    #region Variables    

    public int activeVehicles;
    public int maxActiveVehicles = 1;
    public float minSpawnDelay = 1f;
    public float maxSpawnDelay = 2f;

    public GameObject[] vehiclePrefabs;

    private GameObject[] vehicles;

    private Transform leftSidePos;
    private Transform rightSidePos;
    private Transform vehiclesParent;

    private bool justEnabled;
    private bool spawning;

    #endregion

    #region MonoBehaviour Functions

    private void Awake()
    {
        Transform parent = transform;
        leftSidePos = parent.Find("LeftSideStartPosition");
        rightSidePos = parent.Find("RightSideStartPosition");
        vehiclesParent = parent.Find("Vehicles");

        leftSidePos.Find("EndTrigger").GetComponent<TrafficEndTrigger>().mySpawner = this;
        rightSidePos.Find("EndTrigger").GetComponent<TrafficEndTrigger>().mySpawner = this;

        //Set number of max active vehicles
        if(maxActiveVehicles > vehiclePrefabs.Length) {
            // The cap keeps the active count below the pool size, so the free-slot search in Spawn
            // always finds an inactive vehicle. An empty prefab list caps it at 0, so nothing
            // spawns.
            maxActiveVehicles = vehiclePrefabs.Length;
        }

        //Setup the vehicle pool
        CreatePool();
    }

    private void CreatePool()
    {
        vehicles = new GameObject[vehiclePrefabs.Length];

        //Create a pool of vehicles
        for (int i = 0; i < vehiclePrefabs.Length; i++)
        {
            vehicles[i] = Instantiate(vehiclePrefabs[i], Vector3.zero, Quaternion.identity);
            vehicles[i].transform.parent = vehiclesParent;
            vehicles[i].SetActive(false);
        }
    }

    private void OnEnable()
    {
        //Disable all vehicles on activation
        for (int i = 0; i < vehicles.Length; i++)
        {
            vehicles[i].SetActive(false);
        }

        activeVehicles = 0;

        // Each enable starts a new coroutine. StopSpawning ends the loop only after the current
        // wait, because the flag is read at the top of each pass.
        spawning = true;
        justEnabled = true;

        StartCoroutine(Spawn());
    }

    #endregion

    #region Public Functions

    public void EndTriggerReached(GameObject vehicle)
    {
        // The parent of the entering object is what gets deactivated, so a vehicle's collider must
        // sit one level below the pooled root for its slot to free. Any entering object decrements
        // the count.
        vehicle.transform.parent.gameObject.SetActive(false);
        activeVehicles--;
    }

    public void StopSpawning()
    {
        spawning = false;
    }

    #endregion

    #region Private Functions

    private IEnumerator Spawn()
    {
        while(spawning)
        {            
            if (!justEnabled)
            {
                // The wait is skipped on the first pass after enabling. Later passes wait between
                // minSpawnDelay and maxSpawnDelay seconds, even when the cap is reached and
                // nothing spawns.
                yield return new WaitForSeconds(Random.Range(minSpawnDelay, maxSpawnDelay));
            }
            
            justEnabled = false;

            if (activeVehicles < maxActiveVehicles)
            {
                // The integer Random.Range excludes its upper bound, then the search walks forward
                // with wraparound to the first inactive vehicle. Example: with 3 vehicles, a start
                // of 2 and vehicle 2 active, index 0 is checked next.
                int vehicleIndex = Random.Range(0, vehicles.Length);

                while(vehicles[vehicleIndex].activeInHierarchy) {
                    vehicleIndex ++;
                    
                    if(vehicleIndex == vehicles.Length) {
                        vehicleIndex = 0;
                    }
                }
                
                bool leftSide = true;
                if(Random.Range(0f, 1f) >= 0.5) {
                    leftSide = false;
                }

                if(leftSide) {
                    vehicles[vehicleIndex].transform.position = leftSidePos.position;
                    vehicles[vehicleIndex].transform.rotation = leftSidePos.rotation;
                } else {
                    vehicles[vehicleIndex].transform.position = rightSidePos.position;
                    vehicles[vehicleIndex].transform.rotation = rightSidePos.rotation;
                }

                vehicles[vehicleIndex].SetActive(true);

                activeVehicles++;
            }
        }
    }

    #endregion
}
