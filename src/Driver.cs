using UnityEngine;

/// <summary>
/// The player's driver: sits in the vehicle with its hands on the wheel and measures the run, is
/// thrown out on a crash, and ends the game once the thrown body has come to rest.
/// </summary>
public class Driver : MonoBehaviour
{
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

	/// <summary>
	/// Added to the vehicle's last velocity when the driver is thrown forward.
	/// </summary>
	public float ejectForwardSpeed = 5f;
	public float ejectUpSpeed = 5f;

	public float restSpeed = 1f;
	public float maxThrownTime = 8f;
	public float winceDuration = 0.5f;
	public float bigHeadScale = 2.5f;

	public bool cliffed;
	public bool starsCreated;

	Rigidbody[] bodies;
	FaceExpression expression = FaceExpression.Normal;
	bool runStarted;
	bool ejected;
	float startZ;
	float ejectTime;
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
		runStarted = true;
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
			if (faces[i] != null)
			{
				faces[i].SetActive(i == (int)face);
			}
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

		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.enabled = false;
		}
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
		ejectTime = Time.time;
	}

	void Update()
	{
		if (!ejected)
		{
			if (runStarted)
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

		// Rest needs no ground contact or gravity: drag slows the body under restSpeed, or time runs out.
		if (mainBody.velocity.magnitude < restSpeed || Time.time - ejectTime > maxThrownTime)
		{
			ComeToRest();
		}
	}

	void ComeToRest()
	{
		starsCreated = true;

		if (dizzyStarsPrefab != null)
		{
			GameObject stars = (GameObject)Instantiate(dizzyStarsPrefab, driversHead.position, Quaternion.identity);
			stars.GetComponent<DizzyStars>().head = driversHead;
		}

		// The End button may have shown Game Over already.
		if (!GameManager.gameOver)
		{
			HUDManager.instance.ShowDelayedGameOverScreen();
		}
	}
}
