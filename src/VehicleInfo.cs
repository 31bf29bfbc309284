using UnityEngine;

// vehicle metadata
[CreateAssetMenu(fileName="NewVehicleInfo")]
public class VehicleInfo : ScriptableObject
{
    // working index (not serialized!)
    [System.NonSerialized]
    public int index;

    // product id, or store id. ("The product_id, as used by the App Store and Google Play.")
    [Tooltip("The product_id, as used by the App Store and Google Play.")]
    public string id;

    // group id for same type vehicle ("Vehicles of the same basic type should have the same group id.")
    [Tooltip("Vehicles of the same basic type should have the same group id.")]
    public string groupId;

    public bool premium; // false: standard vehicle

    // display name (in English) ("Display name (in english) shown to the user.")
    [Tooltip("Display name (in english) shown to the user.")]
    public string label;

    // for select screen display
    public GameObject prefab;
    
}
