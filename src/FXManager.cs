using UnityEngine;

/// <summary>
/// Plays the particle effects at a place, reusing a few copies of each effect's prefab.
/// </summary>
public class FXManager : MonoBehaviour
{
	public enum FXType
	{
		none,
		Spark,
		CoinCollect,
	}

	public static FXManager instance;

	/// <summary>
	/// One ParticleSystem prefab per FXType, in its order (the slot of none stays empty).
	/// </summary>
	public GameObject[] prefabs = new GameObject[0];

	/// <summary>
	/// Copies kept per type; the oldest is played again when all are in use.
	/// </summary>
	const int copiesPerType = 4;

	ParticleSystem[][] copies;
	int[] nextCopy;

	void Awake()
	{
		instance = this;
		copies = new ParticleSystem[prefabs.Length][];
		nextCopy = new int[prefabs.Length];
	}

	/// <summary>
	/// Places the effect of this type and plays it. Null for none or a type without a prefab.
	/// </summary>
	public ParticleSystem CreateFX(FXType type, Vector3 position, Quaternion rotation)
	{
		int i = (int)type;
		if (type == FXType.none || i >= prefabs.Length || prefabs[i] == null)
		{
			return null;
		}

		if (copies[i] == null)
		{
			copies[i] = new ParticleSystem[copiesPerType];
		}

		ParticleSystem fx = copies[i][nextCopy[i]];
		if (fx == null)
		{
			fx = Instantiate(prefabs[i]).GetComponent<ParticleSystem>();
			copies[i][nextCopy[i]] = fx;
		}
		nextCopy[i] = (nextCopy[i] + 1) % copies[i].Length;

		fx.transform.position = position;
		fx.transform.rotation = rotation;
		fx.Stop();
		fx.Play();
		return fx;
	}
}
