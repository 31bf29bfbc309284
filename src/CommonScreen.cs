/*
 * Drives the in-game HUD labels for distance, thrown distance and coin total, reading each value
 * from GameData. Until a crash or cliff event, Update writes the travelled distance whenever it
 * changes. After either event it switches for good to the thrown distance in a separate label.
 * Coin events from several sources only re-read the stored total. Cutscenes hide and show the
 * distance and coin objects, and the game over screen triggers a one-time final score animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonScreen : MonoBehaviour
{
    private Text driverDistanceLabel;
    private Text distanceLabel;
    private Text coinsLabel;

    private Animator myAnimator;
    private GameObject distanceObject;
    private GameObject coinsObject;

    private bool thrownDistanceShown;
    private bool animShown;

    /// <summary>
    /// Both start as NaN because NaN never equals any float, so the first comparison in Update is
    /// always unequal. The label is therefore written on the first eligible frame, even when the
    /// value is 0.
    /// </summary>
    private float distance = float.NaN;
    private float thrownDistance = float.NaN;

    #region MonoBehaviour Functions

    private void Awake()
    {
        myAnimator = GetComponent<Animator>();

        driverDistanceLabel = transform.Find("DriverDistance").GetComponent<Text>();
        distanceLabel = transform.Find("Distance").GetComponent<Text>();
        coinsLabel = transform.Find("Coin/Text").GetComponent<Text>();

        // Before the run, the distance label shows the stored best distance. Update overwrites it
        // once the current screen is Game or Crashed.
        distanceLabel.text = "Best: " + GameData.GetTravelledDistanceMax().ToString("F0");
        coinsLabel.text = GameData.GetTotalCoinCount().ToString();

        distanceObject = distanceLabel.gameObject;
        coinsObject = transform.Find("Coin").gameObject;
    }

    private void OnEnable()
    {
        Vehicle.onVehicleCrashed += ShowThrownDistance;
        Vehicle.onVehicleCliffed += ShowThrownDistance;
        PrizeScreen.onCoinsChanged += UpdateCoinDisplay;
        GameOverScreen.onCoinsChanged += UpdateCoinDisplay;
        GameOverScreen.onDisplayed += AnimateFinalScore;
        DraranorCoin.onCoinCollected += UpdateCoinDisplay;
        Cutscene.onCutSceneStarted += HideUI;
        Cutscene.onCutSceneEnded += ShowUI;
    }

    private void OnDisable()
    {
        Vehicle.onVehicleCrashed -= ShowThrownDistance;
        Vehicle.onVehicleCliffed -= ShowThrownDistance;
        PrizeScreen.onCoinsChanged -= UpdateCoinDisplay;
        GameOverScreen.onCoinsChanged -= UpdateCoinDisplay;
        GameOverScreen.onDisplayed -= AnimateFinalScore;
        DraranorCoin.onCoinCollected -= UpdateCoinDisplay;
        Cutscene.onCutSceneStarted -= HideUI;
        Cutscene.onCutSceneEnded -= ShowUI;
    }

    #endregion

    #region Public Functions

    private void ShowThrownDistance()
    {
        // Nothing in this class clears this flag, so once a crash or cliff event arrives, the
        // travelled-distance label stops updating for the rest of this component's life.
        thrownDistanceShown = true;
        driverDistanceLabel.gameObject.SetActive(true);
    }

    private void UpdateCoinDisplay()
    {
        coinsLabel.text = GameData.GetTotalCoinCount().ToString();
    }

    private void AnimateFinalScore()
    {
        // animShown keeps repeated onDisplayed events from re-triggering the animation, and the
        // Animator is only enabled at this point.
        if (!animShown)
        {
            myAnimator.enabled = true;
            myAnimator.SetTrigger("ShowFinalScore");
            animShown = true;
        }
    }

    public void AnimationComplete()
    {
        // Swaps the label from the best distance set in Awake to the distance of the run just
        // finished, without the Best prefix.
        distanceLabel.text = GameData.travelledDistance.ToString("F0");
    }

    #endregion

    #region Private Functions

    private void Update()
    {
        HUDManager.Screen screen = HUDManager.instance.GetCurrentScreen();

        // Labels are only refreshed on the Game and Crashed screens. On every other screen this
        // method returns before touching either value.
        if (screen != HUDManager.Screen.Game && screen != HUDManager.Screen.Crashed)
        {
            return;
        }
        if (!thrownDistanceShown)
        {
            float newDistance = GameData.travelledDistance;

            if (distance != newDistance)
            {
                distance = newDistance;
                distanceLabel.text = distance.ToString("F0");
            }
        }
        else
        {
            float newThrownDistance = GameData.thrownDistance;

            if (thrownDistance != newThrownDistance)
            {
                thrownDistance = newThrownDistance;
                driverDistanceLabel.text = "+" + thrownDistance.ToString("F0");
            }
        }
    }

    private void HideUI()
    {
        distanceObject.SetActive(false);
        coinsObject.SetActive(false);
    }

    private void ShowUI()
    {
        distanceObject.SetActive(true);
        coinsObject.SetActive(true);
    }

    #endregion
}
