/*
 * Each frame, maps the player vehicle's speed linearly from the baseVelocity..peakVelocity range
 * onto the needleMin..needleMax rotation, and does nothing while there is no player vehicle.
 */
using UnityEngine;

public class SpeedoNeedle : MonoBehaviour
{
    public float baseVelocity;
    public float peakVelocity;
    public float needleMin;
    public float needleMax;

    RectTransform imageRect;

    void Awake()
    {
        imageRect = GetComponent<RectTransform>();
    }

    void NormaliseNeedleAngle()
    {
        // For example, with base 0, peak 50, needleMin 120 and needleMax -120, a speed of 25 gives
        // 120 + 25 × -240 / 50 = 0 degrees.
        float angle = needleMin + (GameManager.instance.playerVehicle.rBody.velocity.magnitude - baseVelocity)
             * (needleMax - needleMin) / (peakVelocity - baseVelocity);
        angle = Mathf.Clamp(angle, needleMax, needleMin);

        imageRect.localEulerAngles = new Vector3(0, 0, angle);
    }

    void Update()
    {
        if (GameManager.instance.playerVehicle == null)
            return;

        NormaliseNeedleAngle();
    }
}
