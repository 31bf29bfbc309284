/*
 * Plays a sequence of camera shots when GameManager raises onStartCutScene, and announces the
 * start and end through static events. Each shot can start the music, set the engine clip, play an
 * animator state or trigger, and attach to the driver's position before its set object is shown
 * for the shot's duration. The previous set is hidden as the next one begins. Ticking test in the
 * inspector runs the sequence without the end event and brings the frontend camera back
 * afterwards. The driver references come from GameManager's player vehicle in OnEnable.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// driverAnimatorState names a state played on the driver's animator when useDriverAnimator is set,
/// and otherwise a trigger on the set's own Animator; an empty string does neither.
/// </summary>
[System.Serializable]
public class CutsceneShot
{
    public GameObject set;
    public AudioSource engineSource;

    public float duration = 1.0f;
    public string driverAnimatorState = string.Empty;

    public bool attachedToDriverPosition;
    public bool useDriverAnimator;
    public bool startMusic;
}

public class Cutscene : MonoBehaviour
{
    public delegate void CutSceneEnded();

    public static event CutSceneEnded onCutSceneEnded;

    public delegate void CutSceneStarted();

    public static event CutSceneStarted onCutSceneStarted;


    public CutsceneShot[] shots;
    public GameObject frontendCamera;

    public bool test = false;
    bool testing = false;

    public AudioClip engineSound;

    Animator driverAnimator;
    Transform driverPosition;

    private void OnEnable()
    {
        GameManager.onStartCutScene += StartCutScene;

        // These references are filled only when a GameManager instance exists; otherwise
        // engineSound keeps its inspector value.
        if (GameManager.instance != null)
        {
            engineSound = GameManager.instance.playerVehicle.runningClip;
            driverPosition = GameManager.instance.playerVehicle.transform.Find("Body/DriverPosition");
            driverAnimator = GameManager.instance.playerVehicle.myDriver.GetComponent<Animator>();
        }
    }

    private void OnDisable()
    {
        GameManager.onStartCutScene -= StartCutScene;
    }

    void StartCutScene()
    {
        if (onCutSceneStarted != null)
        {
            onCutSceneStarted();
        }

        frontendCamera.SetActive(false);
        // The driver's animator runs for the sequence and is turned off again at the end of a
        // non-test run.
        driverAnimator.enabled = true;

        StartCoroutine(ShotSequence());
    }

    IEnumerator ShotSequence()
    {
        for (int i = 0; i < shots.Length; ++i)
        {
            if (i != 0)
            {
                // Hiding the previous set here keeps one set visible at a time; the last set is
                // hidden after the loop.
                shots[i - 1].set.SetActive(false);
            }

            if (shots[i].startMusic)
            {
                AudioManager.instance.StartMusic();
            }

            if (shots[i].engineSource != null)
            {
                shots[i].engineSource.clip = engineSound;
            }

            if (shots[i].driverAnimatorState != string.Empty)
            {
                if (shots[i].useDriverAnimator)
                {
                    driverAnimator.Play(shots[i].driverAnimatorState, 0, 0);
                }
                else
                {
                    shots[i].set.GetComponent<Animator>().SetTrigger(shots[i].driverAnimatorState);
                }
            }

            if (shots[i].attachedToDriverPosition)
            {
                // Parenting with a zeroed local pose makes the set follow the driver's seat.
                shots[i].set.transform.parent = driverPosition;
                shots[i].set.transform.localPosition = Vector3.zero;
                shots[i].set.transform.localEulerAngles = Vector3.zero;
            }

            shots[i].set.SetActive(true);
            yield return new WaitForSeconds(shots[i].duration);
        }

        // Test runs skip the end event, so listeners only react to real cutscenes.
        if (onCutSceneEnded != null && !testing)
        {
            onCutSceneEnded();
        }

        if (testing)
        {
            shots[shots.Length - 1].set.SetActive(false);
            frontendCamera.SetActive(true);
        }
        else
        {
            shots[shots.Length - 1].set.SetActive(false);
            driverAnimator.enabled = false;
            if (GameManager.instance != null)
            {
                GameManager.instance.playerVehicle.myDriver.ChangeExpression(Driver.FaceExpression.Shock);
            }
        }
    }

    void Update()
    {
        // test works as a one-shot switch: it is cleared at once, while testing stays set.
        if (test)
        {
            testing = true;
            test = false;
            frontendCamera.SetActive(false);
            StartCoroutine(ShotSequence());
        }
    }
}
