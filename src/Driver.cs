using UnityEngine;

/// <summary>
/// The player's driver: sits in the vehicle with its hands on the wheel and measures the run, is
/// thrown out on a crash, and ends the game once the thrown body has come to rest.
/// </summary>
public class Driver : MonoBehaviour
{
	/// <summary>
	/// Added to the vehicle's last velocity when the driver is thrown forward.
	/// </summary>
	const float ejectForwardSpeed = 5f;
	const float ejectUpSpeed = 5f;

	/// <summary>
	/// Below this speed the thrown body is at rest.
	/// </summary>
	const float restSpeed = 1f;
	const float winceDuration = 0.5f;
	const float bigHeadScale = 2.5f;

	public enum FaceExpression
	{
		Normal,
		Shock,
		Wince,
	}

	[System.NonSerialized]
	public Vehicle myVehicle;

	/// <summary>
	/// The body that is thrown; the world builder and the distances follow it.
	/// </summary>
	public Rigidbody mainBody;
	public Transform driversHead;
	public Lookat leftArmIK;
	public Lookat rightArmIK;

	/// <summary>
	/// One face per FaceExpression, in its order; only the current one is active.
	/// </summary>
	public GameObject[] faces = new GameObject[0];
	public GameObject dizzyStarsPrefab;

	public bool cliffed;
	public bool starsCreated;

	Rigidbody[] bodies;
	FaceExpression expression = FaceExpression.Normal;
	bool ejected;
	float startZ;
	Vector3 ejectPoint;

	void Awake()
	{
		// Seated, the bodies ride along with the seat.
		bodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody body in bodies)
		{
			body.isKinematic = true;
		}
		ShowFace(expression);
	}

	void OnEnable()
	{
		GameManager.onGameStarted += GameStarted;
		StartScreen.onEasterEggHatched += BigHead;
	}

	void OnDisable()
	{
		GameManager.onGameStarted -= GameStarted;
		StartScreen.onEasterEggHatched -= BigHead;
	}

	void GameStarted()
	{
		startZ = mainBody.position.z;
	}

	void BigHead()
	{
		driversHead.localScale *= bigHeadScale;
	}

	public void ChangeExpression(FaceExpression newExpression)
	{
		// A wince is brief: the face goes back to the expression it had.
		CancelInvoke("EndWince");
		if (newExpression == FaceExpression.Wince)
		{
			Invoke("EndWince", winceDuration);
		}
		else
		{
			expression = newExpression;
		}
		ShowFace(newExpression);
	}

	void EndWince()
	{
		ShowFace(expression);
	}

	void ShowFace(FaceExpression face)
	{
		for (int i = 0; i < faces.Length; ++i)
		{
			faces[i].SetActive(i == (int)face);
		}
	}

	/// <summary>
	/// Leaves the seat: the body takes the vehicle's last velocity, plus a throw when forward.
	/// </summary>
	public void Eject(bool forward)
	{
		if (ejected)
		{
			return;
		}
		ejected = true;

		transform.parent = null;

		GetComponent<Animator>().enabled = false;
		leftArmIK.enabled = false;
		rightArmIK.enabled = false;

		Vector3 velocity = myVehicle.lastvelocity;
		if (forward)
		{
			velocity += myVehicle.rBody.transform.forward * ejectForwardSpeed + Vector3.up * ejectUpSpeed;
		}
		foreach (Rigidbody body in bodies)
		{
			body.isKinematic = false;
			body.velocity = velocity;
		}

		ejectPoint = mainBody.position;
	}

	void Update()
	{
		if (!ejected)
		{
			if (GameManager.gameStarted)
			{
				GameData.travelledDistance = Mathf.Max(0f, mainBody.position.z - startZ);
			}
			return;
		}

		if (starsCreated)
		{
			return;
		}

		Vector3 position = mainBody.position;
		GameData.thrownDistance = Vector3.Distance(ejectPoint, position);
		GameData.thrownHeight = Mathf.Max(GameData.thrownHeight, position.y - ejectPoint.y);

		// Rest needs no ground contact or gravity: drag or a hit slows the body under restSpeed.
		if (mainBody.velocity.magnitude < restSpeed)
		{
			ComeToRest();
		}
	}

	void ComeToRest()
	{
		starsCreated = true;

		GameObject stars = Instantiate(dizzyStarsPrefab, driversHead.position, Quaternion.identity);
		stars.GetComponent<DizzyStars>().head = driversHead;

		// The End button may have shown Game Over already.
		if (!GameManager.gameOver)
		{
			HUDManager.instance.ShowDelayedGameOverScreen();
		}
	}
}
