/*
 * Each spawn point owns one coin and one shield, created as children the first time it is enabled
 * and left active then. On later enables it hides both and shows at most one. A roll of 0.75 or
 * more tries the shield first, and falls back to the coin when the shield is not allowed.
 */
using UnityEngine;

public class DraranorCoinSpawner : MonoBehaviour
{
    #region Variables

    public GameObject draranorCoin;
    public GameObject shield;

    [System.NonSerialized]
    public GameObject myCoin;
    [System.NonSerialized]
    public GameObject myShield;

    /// <summary>
    /// Random.Range(0f, 1f) is at or above 0.75 roughly a quarter of the time, so the shield branch
    /// is tried on about one enable in four.
    /// </summary>
    const float shieldChance = 0.75f;

    #endregion

    #region MonoBehaviour Functions        

    private bool CanSpawnCoin()
    {
        return true;
    }

    private bool CanSpawnShield()
    {
        // A shield is allowed only while no shield is flagged on the field and the run has passed
        // GameManager.nextShieldDistanceAllowed.
        if (!Shield.shieldOnField && GameData.travelledDistance > GameManager.nextShieldDistanceAllowed)
        {
            return true;
        }

        return false;
    }

    private void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    private void OnEnable()
    {
        if (myCoin == null)
        {
            myCoin = Instantiate(draranorCoin, transform.position, Quaternion.identity);
            myCoin.transform.parent = transform;
            myCoin.transform.localPosition = Vector3.zero;

            //Instantiate shield as well
            myShield = Instantiate(shield, transform.position, Quaternion.identity);
            myShield.transform.parent = transform;
            myShield.transform.localPosition = Vector3.zero;
        }
        else
        {
            myCoin.SetActive(false);
            myShield.SetActive(false);

            float rand = Random.Range(0f, 1f);
            if (rand >= shieldChance)
            {
                if(CanSpawnShield()) 
                {
                    myShield.SetActive(true);
                    // Setting the shared static flag stops every other spawner from showing a
                    // shield until the flag is cleared.
                    Shield.shieldOnField = true;
                }
                else if (CanSpawnCoin())
                {
                    myCoin.SetActive(true);
                }
            }
            else if (CanSpawnCoin())
            {
                myCoin.SetActive(true);
            }
        }
    }

    #endregion

    #region Coroutines

    #endregion

    #region Public Functions

    #endregion

    #region Private Functions

    #endregion
}
