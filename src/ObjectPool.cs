using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	[SerializeField]
	private GameObject[] objects = null;

	Dictionary<string, int> indexLookup;

	private void Awake()
	{
		// if we have objects assigned, initialize without prewarming
		if(objects != null && pool == null)
			Init(objects, false);
	}

	public void Init( GameObject[] objectArray, bool prewarm = false )
	{
		Debug.Assert(pool == null);
		objects = objectArray;
		pool	= new Stack<GameObject>[objects.Length];
		//Register the types listed in the inspector
		for( int i = 0; i < objects.Length; ++i )
		{
			pool[i] = new Stack<GameObject>();
		}

		indexLookup = new Dictionary<string, int>(objects.Length);
		for( int i = 0; i < objects.Length; ++i )
		{
			indexLookup.Add(objects[i].name, i);
		}


		checkoutCount = new int[objects.Length];
		if(prewarm) 
		{
			for( int i = 0; i < objects.Length; ++i )
			{
				ReleaseObject(GetObject(i));
			}
		}
	}

	/// <summary>
	/// Get the index of an object by its name; returns -1 upon failure
	/// </summary>
	/// <param name="objectName"></param>
	/// <returns></returns>
	public int			GetObjectIndex( string objectName )
	{
		int ret;
		if(!indexLookup.TryGetValue(objectName, out ret))
		{
			Debug.LogError(System.String.Format("{0}.ObjectPool: object not found => {1}", gameObject.name, objectName) );
			return -1;
		}
		return ret;
	}

	public GameObject	GetObject( string objectName )
	{
		int index = GetObjectIndex( objectName );
		
		if(index < 0)
			return null;
		
		return GetObject(index);
	}
	
	
	public GameObject	GetObject( int index = 0 )
	{
		Debug.Assert(index >= 0 && index < objects.Length);
		
		GameObject clone;

		// if we have anything in the pool we spit that out first
		if(pool[index].Count > 0)
		{
			clone = pool[index].Pop();
			clone.transform.SetParent(null);
		}
		else
		{
			clone = Instantiate(objects[index]);
			clone.name = objects[index].name;
		
			// we need to disable the object once so that the calls inside OnEnable happen, without that we have to 
            // call enable() and disable() on the client scripts, or else they won't even get initialized.
            // This is done for all the low level MonoBehaviours contained with in.
            clone.SetActive(true);
            clone.SetActive(false);
		}

		checkoutCount[index]++;
		
		return clone;
	}
	
	public void ReleaseObject(GameObject obj)
	{
		if(obj.activeSelf)
			obj.SetActive(false);
		
		obj.transform.SetParent(transform);

		int index = indexLookup[obj.name];
		pool[index].Push(obj);
		checkoutCount[index]--;
	}
	
	public void LogCounts( string label )
	{
		string[] countAsString = new string[objects.Length];
		for (int i = 0; i < objects.Length; i++) 
		{
			countAsString[i] = (pool [i].Count + checkoutCount[i]).ToString ();
		}
		Debug.LogFormat("int[] {0} = {{ {1} }};", label, string.Join(", ", countAsString));
	}

	//Keeps track of the availability of our objects
	Stack<GameObject>[] pool = null;
	int[] checkoutCount = null;
}
