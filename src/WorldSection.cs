/*
 * Pooled world section that locates its StartPoint and EndPoint children once, static-batches its
 * meshes, and lets other components register callbacks run with a seeded random generator on
 * Generate and callbacks run on TearDown. WorldBuilder links sections through previous and next
 * and swaps start and end for reversed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldSection : MonoBehaviour
{
	[NonSerialized]
	public Transform xForm;

	[NonSerialized]
	public Transform startPoint;

	[NonSerialized]
	public Transform endPoint;

	[NonSerialized]
	public int sectionSteps;

	[NonSerialized]
	public bool reversed;

	[NonSerialized]
	public WorldSection previous;

	[NonSerialized]
	public WorldSection next;

	Queue<Action<System.Random>> generateQueue = new Queue<Action<System.Random>>();
	Queue<Action> teardownQueue = new Queue<Action>();
	System.Random rng;

	public Transform GetStartPoint()
	{
		return reversed ? endPoint : startPoint;
	}

	public Transform GetEndPoint()
	{
		return reversed ? startPoint : endPoint;
	}

	private void Setup()
	{
		if(xForm != null)
		{
			return;
		}

		xForm = transform;

		startPoint = xForm.Find("StartPoint");
		endPoint = xForm.Find("EndPoint");

		Debug.Assert(startPoint != null, "BAH! " + gameObject.name);
		Debug.Assert(endPoint != null, "BAH! " + gameObject.name);

		// Integer division after rounding: a length of 20 gives 10, and 15 gives 7.
		sectionSteps = Mathf.RoundToInt(endPoint.localPosition.z - startPoint.localPosition.z) / 2;

		List<GameObject> batchObjects = new List<GameObject>();

		for(int i = 0; i < xForm.childCount; i++)
		{
			Transform child = xForm.GetChild(i);
			if(child.name.StartsWith("Meshes") || child.name.StartsWith("Bumps") || child.name.StartsWith("Road") || child.name.StartsWith("Shadows"))
			{
				GameObject[] targetObjects = Array.ConvertAll(child.GetComponentsInChildren<MeshRenderer>(), x => x.gameObject);
				batchObjects.AddRange(targetObjects);
			}
		}

		if(batchObjects.Count > 0)
		{
			StaticBatchingUtility.Combine(batchObjects.ToArray(), gameObject);
		}
	}

	void Awake()
	{
		Setup();
	}

	void OnEnable()
	{
		Setup();
	}

	public void OnGenerate(Action<System.Random> callback)
	{
		// Once generated, callbacks run at once with the section's stored generator instead of
		// waiting; they are not kept for the next Generate after reuse.
		if(rng != null)
		{
			callback(rng);
		}
		else
		{
			generateQueue.Enqueue(callback);
		}
	}

	public void OnTearDown(Action callback)
	{
		teardownQueue.Enqueue(callback);
	}

	public void Generate(int seed)
	{
		var r = new System.Random(seed);

		while(generateQueue.Count > 0)
		{
			generateQueue.Dequeue()(r);
		}

		rng = r;

		ScoreMarkerManager.instance.AddMarkers(this);
	}

	public void TearDown()
	{
		while(teardownQueue.Count > 0)
		{
			teardownQueue.Dequeue()();
		}

		// Clearing the generator makes later OnGenerate calls queue for the next Generate.
		rng = null;
	}
}
