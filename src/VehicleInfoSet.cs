using System.Collections.Generic;
using UnityEngine;


// holds data on vehicles.
// dynamically populates VehicleData with an index field and "groupId"s for each vehicle type
// also provides GetIndex()
[CreateAssetMenu(fileName="VehicleInfoSet")]
public class VehicleInfoSet : ScriptableObject
{
    // vehicle data. the ORDER in this array is important, and defines the index!
    // (to avoid breaking backwards compatiblity, always ADD new items at the end)
    [Tooltip("The order of this array is important, and defines the corresponding vehicle index. (This is used by the saved game.)")]
    public VehicleInfo[] data;

    // OnEnable() populates these.
    // format: 1-dimensional array of vehicle indexes.
    [System.NonSerialized]
    public int[] standardSet;
    [System.NonSerialized]
    public int[] premiumSet;


    // single instance
    private static VehicleInfoSet _instance = null;
    public static VehicleInfoSet instance
    {
        get
        {
            if (_instance == null) _instance = Resources.Load<VehicleInfoSet>("VehicleSet");
            return _instance;
        }
    }

    // for convenient access
    private Dictionary<string, int> indexLookup;
    private Dictionary<string, int[]> groupLookup;

    // returns index for given id. -1 if not found.
    public int GetIndex(string id)
    {
        int value;
        if (indexLookup.TryGetValue(id, out value)) return value;
        return -1;
    }

    // returns the list of indexes in given groupId.
    public int[] GetGroup(string groupId)
    {
        return groupLookup[groupId];
    }

    // unity built-in: runs when object is loaded / after script recompile
    void OnEnable()
    {
        if (data == null) return;
        if (indexLookup != null) return; // only run once

        // create active index
        indexLookup = new Dictionary<string, int>(data.Length);
        var groupCounts = new Dictionary<string, int>();
        var standardList = new List<int>();
        var premiumList = new List<int>();
        for (int i = 0; i < data.Length; i++ )
        {
            data[i].index = i;
            indexLookup[data[i].id] = i;

            // add to group count collector
            var groupId = data[i].groupId;
            groupCounts[groupId] = groupCounts.ContainsKey(groupId) ? groupCounts[groupId] + 1 : 1;

            // add to standard/premium list if not demo vehicle
            if (i == 0)
            { // skip

            }
            else if (data[i].premium)
            {
                premiumList.Add(i);

            }
            else
            {
                standardList.Add(i);
            }


        }

        // set standard/premium lists of available vehicles
        standardSet = standardList.ToArray();
        premiumSet = premiumList.ToArray();

        // create vehicle group lists
        groupLookup = new Dictionary<string, int[]>(groupCounts.Count);
        foreach (string groupId in groupCounts.Keys)
        {
            var groupArray = new int[groupCounts[groupId]];
            for (int i = 0; i < groupArray.Length; i++) groupArray[i] = -1; // write over default initial value
            groupLookup[groupId] = groupArray;
        }

        foreach (var vehicle in data)
        {
            // write index number to all group slots.
            var array = groupLookup[vehicle.groupId];
            int slot = System.Array.IndexOf(array, -1);
            array[slot] = vehicle.index;
        }

    }

    void OnDestroy()
    {
        // reset instance when object is destroyed
        if (_instance == this) _instance = null;
    }


}
