// Stand-in for the Unity player loop: scenes, frames (fixed steps, Update, coroutines, LateUpdate, end of
// frame), Time, Input and Screen state. The player in example/ and the tests drive it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Host keeps every GameObject in one list; objects built inside Prefab are outside the scene,
	/// so they are never woken or updated. Scenes and clones are built while Host is suspended, and
	/// Activate then wakes the new objects. Frame runs in a fixed order: it waits for background
	/// work, advances Time, delivers queued messages, and runs the fixed steps with their
	/// rigidbodies and fixed-update coroutines. It then sends Start, Update, resumes coroutines,
	/// fires Invokes, sends LateUpdate and resumes end-of-frame coroutines. Last it resets
	/// per-frame input, carries out destroys that are due and loads any requested scene.
	/// </summary>
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<(Object target, float due)> doomed = new List<(Object, float)>();
		static readonly List<(string target, string method, string arg)> mail = new List<(string, string, string)>();
		static int prefabDepth, suspended, pendingScene = -1;
		static float fixedAccumulator;

		/// <summary>What the stand-ins print (opened addresses, toasts, analytics hits...).</summary>
		public static Action<string> Log = Console.WriteLine;
		internal static bool BuildingPrefab { get { return prefabDepth > 0; } }
		public static int ActiveScene { get; private set; } = -1;

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		public static GameObject Prefab(Func<GameObject> build)
		{
			++prefabDepth;
			try { return build(); }
			finally { --prefabDepth; }
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				go.destroyed = true;
			objects.Clear();
			scenes.Clear();
			resources.Clear();
			doomed.Clear();
			mail.Clear();
			PlayerPrefs.DeleteAll();
			SocialPlatforms.Local.Reset();
			Time.Reset();
			Input.Reset();
			Screen.SetSize(1080, 1920);
			ActiveScene = pendingScene = -1;
			prefabDepth = suspended = 0;
			fixedAccumulator = 0f;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(g => g.inScene && !g.destroyed).ToArray();
		}

		internal static void Register(GameObject go)
		{
			if (!objects.Contains(go))
				objects.Add(go);
		}

		internal sealed class Suspension : IDisposable
		{
			public void Dispose() { --suspended; }
		}
		internal static IDisposable Suspend() { ++suspended; return new Suspension(); }

		// --- lifecycle -------------------------------------------------------------------------------

		static bool Live(GameObject go) { return go.inScene && suspended == 0 && !go.destroyed; }

		internal static void ComponentAdded(Component c)
		{
			if (Live(c.gameObject) && c.gameObject.activeInHierarchy && c is MonoBehaviour mb)
				Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			if (mb.enabled && !mb.onEnableSent && mb && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableSent = true;
				Messages.Send(mb, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			if (mb.onEnableSent)
			{
				mb.onEnableSent = false;
				Messages.Send(mb, "OnDisable", null);
			}
		}

		internal static void Activate(IEnumerable<GameObject> gos)
		{
			foreach (var go in gos.ToArray())
				if (Live(go) && go.activeInHierarchy)
					foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
						if (!mb.destroyed)
							Wake(mb);
		}

		static List<GameObject> Affected(GameObject go)
		{
			var list = new List<GameObject>();
			void Walk(Transform t)
			{
				list.Add(t.gameObject);
				foreach (var child in t.children.ToArray())
					if (child.gameObject.activeSelf)
						Walk(child);
			}
			Walk(go.transform);
			return list;
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (!Live(go) || wasActive == go.activeInHierarchy)
				return;
			if (!wasActive)
				Activate(Affected(go));
			else
				foreach (var g in Affected(go))
					foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
						Sleep(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !Live(b.gameObject) || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				Wake(mb);
			else if (mb.onEnableSent)
			{
				mb.onEnableSent = false;
				Messages.Send(mb, "OnDisable", null);
			}
		}

		internal static void ScheduleDestroy(Object target, float delay) { doomed.Add((target, Time.time + delay)); }

		internal static void DestroyNow(Object target)
		{
			if (target.destroyed)
				return;
			if (target is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				go.transform.SetParent(null, false);
				go.transform.destroyed = go.destroyed = true;
				objects.Remove(go);
			}
			else if (target is Component c)
			{
				if (c is Transform && !c.gameObject.destroyed)
				{
					DestroyNow(c.gameObject);
					return;
				}
				if (c is MonoBehaviour mb)
				{
					Sleep(mb);
					mb.CancelInvoke();
					if (mb.awoken)
						Messages.Send(mb, "OnDestroy", null);
				}
				c.destroyed = true;
				if (!(c is Transform))
					c.gameObject.components.Remove(c);
			}
			else
				target.destroyed = true;
		}

		// --- scenes ----------------------------------------------------------------------------------

		internal static void RequestScene(int index) { pendingScene = index; }

		public static void LoadScene(int index)
		{
			if (!scenes.TryGetValue(index, out var build))
				throw new ArgumentException("Scene " + index + " is not registered with the host.");
			pendingScene = -1;
			foreach (var go in SceneObjects())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			ActiveScene = index;
			var before = new HashSet<GameObject>(objects);
			using (Suspend())
				build();
			Activate(objects.Where(g => !before.Contains(g)));
			foreach (var go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
						if (mb.awoken)
							Messages.Send(mb, "OnLevelWasLoaded", index);
		}

		// --- the frame -------------------------------------------------------------------------------

		static IEnumerable<MonoBehaviour> Running()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in SceneObjects())
				if (go.activeInHierarchy)
					list.AddRange(go.components.OfType<MonoBehaviour>());
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (var mb in Running())
				if (mb && mb.isActiveAndEnabled && mb.started)
					Messages.Send(mb, message, null);
		}

		static void RunRoutines(Func<Coroutine, bool> due)
		{
			foreach (var mb in Running())
				foreach (var co in mb.routines.ToArray())
					if (mb && due(co))
						co.Advance();
		}

		static int idleWorkers = int.MaxValue;
		static bool uiThreadStuck;

		/// <summary>The thread pool's workers that run something.</summary>
		static int BusyWorkers()
		{
			System.Threading.ThreadPool.GetMaxThreads(out int max, out _);
			System.Threading.ThreadPool.GetAvailableThreads(out int free, out _);
			return max - free;
		}

		/// <summary>
		/// Waits until the work handed to the thread pool (queued, or running beyond the fewest workers seen running
		/// when it settled) and to the device's UI thread is done, as a device's frame time lets it run. Work that takes
		/// longer than 3 s is waited for no more: it counts as idle from then on.
		/// </summary>
		public static void Settle()
		{
			idleWorkers = Math.Min(idleWorkers, BusyWorkers());
			var deadline = DateTime.UtcNow.AddSeconds(3);
			while (System.Threading.ThreadPool.PendingWorkItemCount > 0 || BusyWorkers() > idleWorkers)
			{
				if (DateTime.UtcNow > deadline)
				{
					idleWorkers = BusyWorkers();
					break;
				}
				System.Threading.Thread.Sleep(1);
			}
			int left = uiThreadStuck ? 0 : (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
			uiThreadStuck = !StandIns.Java.UiThread.WaitIdle(left);
		}

		public static void Frame(float dt)
		{
			Settle();
			Time.BeginFrame(dt);
			(string target, string method, string arg)[] letters;
			lock (mail)
			{
				letters = mail.ToArray();
				mail.Clear();
			}
			foreach (var m in letters)
			{
				var go = GameObject.Find(m.target);
				if (go)
					go.SendMessage(m.method, m.arg, SendMessageOptions.DontRequireReceiver);
			}
			fixedAccumulator = Math.Min(fixedAccumulator + Time.deltaTime, Time.maximumDeltaTime);
			float step = Math.Max(Time.fixedDeltaTime, 0.0001f);
			while (fixedAccumulator >= step && Time.timeScale > 0f)
			{
				fixedAccumulator -= step;
				Time.BeginFixed(step);
				Broadcast("FixedUpdate");
				foreach (var body in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
					body.Step(step);
				RunRoutines(co => co.wait is WaitForFixedUpdate);
				Time.EndFixed();
			}
			// Start is sent only after the fixed steps, so a behaviour gets no FixedUpdate in its
			// first frame; Unity sends Start before that frame's FixedUpdate.
			foreach (var mb in Running())
				if (mb && mb.isActiveAndEnabled && !mb.started)
				{
					mb.started = true;
					Messages.Send(mb, "Start", null);
				}
			Broadcast("Update");
			RunRoutines(co => co.Due());
			foreach (var mb in Running())
				foreach (var inv in mb.invokes.ToArray())
					if (mb && Time.time >= inv.due)
					{
						mb.invokes.Remove(inv);
						Messages.Call(mb, inv.method, null);
					}
			Broadcast("LateUpdate");
			RunRoutines(co => co.wait is WaitForEndOfFrame);
			Input.EndFrame();
			foreach (var d in doomed.ToArray())
				if (Time.time >= d.due)
				{
					doomed.Remove(d);
					if (d.target)
						DestroyNow(d.target);
				}
			if (pendingScene >= 0)
				LoadScene(pendingScene);
		}

		public static void Step(float seconds, float frame = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += frame)
				Frame(Math.Min(frame, seconds - t));
		}

		// --- what the device and the user do ---------------------------------------------------------

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void Touch(float x, float y, int finger = 0) { Input.TouchAt(finger, new Vector2(x, y)); }
		public static void Untouch(int finger = -1) { Input.Release(finger); }
		public static void SetScreen(int width, int height) { Screen.SetSize(width, height); }

		public static void Pause(bool paused)
		{
			foreach (var mb in Running())
				if (mb)
					Messages.Send(mb, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (var mb in Running())
				if (mb)
					Messages.Send(mb, "OnApplicationQuit", null);
		}

		public static void SendMessageNextFrame(string objectName, string method, string arg)
		{
			lock (mail)
				mail.Add((objectName, method, arg));
		}

		/// <summary>A contact as the physics engine reports it: trigger messages when either collider is a trigger, else collision messages to both sides; then each moving body loses its speed into the other.</summary>
		public static void Contact(GameObject a, GameObject b)
		{
			var ca = ColliderOf(a);
			var cb = ColliderOf(b);
			if (ca == null || cb == null)
				throw new ArgumentException("Both objects need an enabled collider.");
			// Messages are sent here even when neither object has a Rigidbody; Unity reports
			// contacts only when at least one of the two colliders has a Rigidbody.
			if (ca.isTrigger || cb.isTrigger)
			{
				Notify(ca, "OnTriggerEnter", cb);
				Notify(cb, "OnTriggerEnter", ca);
			}
			else
			{
				var hits = new[] { new Collision(ca, cb), new Collision(cb, ca) };
				Notify(ca, "OnCollisionEnter", hits[0]);
				Notify(cb, "OnCollisionEnter", hits[1]);
				foreach (var hit in hits)
				{
					var body = hit.contacts[0].thisCollider.attachedRigidbody;
					Vector3 normal = hit.contacts[0].normal;
					if (body != null && !body.isKinematic && Vector3.Dot(body.velocity, normal) < 0f)
						body.velocity -= normal * Vector3.Dot(body.velocity, normal);
				}
			}
		}

		static Collider ColliderOf(GameObject go)
		{
			return go.GetComponents<Collider>().Concat(go.GetComponentsInChildren<Collider>()).FirstOrDefault(c => c.enabled);
		}

		static void Notify(Collider self, string message, object arg)
		{
			var targets = new List<GameObject> { self.gameObject };
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				targets.Add(body.gameObject);
			// Only enabled behaviours get the message here, while Unity also sends trigger and
			// collision messages to disabled ones.
			foreach (var go in targets)
				if (go && go.activeInHierarchy)
					foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
						if (mb && mb.enabled)
							Messages.Send(mb, message, arg);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		float resumeAt;
		int resumeFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.routines.Remove(this);
		}

		internal bool Due()
		{
			switch (wait)
			{
				case WaitForSeconds w: return Time.time >= resumeAt;
				case WaitForEndOfFrame _: return false;
				case WaitForFixedUpdate _: return false;
				case Coroutine c: return c.done;
				default: return Time.frameCount >= resumeFrame;
			}
		}

		internal void Advance()
		{
			while (!done)
			{
				if (stack.Count == 0)
				{
					Stop();
					return;
				}
				bool more;
				try { more = stack.Peek().MoveNext(); }
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					wait = null;
					resumeFrame = 0;
					if (stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				wait = stack.Peek().Current;
				if (wait is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (wait is WaitForSeconds w)
					resumeAt = Time.time + w.seconds;
				resumeFrame = Time.frameCount + 1;
				return;
			}
		}
	}

	public static class Time
	{
		static float scaledDelta, unscaledDelta, fixedDelta = 0.02f, savedDelta;
		static bool inFixed;
		/// <summary>
		/// During FixedUpdate this still gives the frame's time, whereas Unity returns fixedTime
		/// there.
		/// </summary>
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedTime { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDelta : scaledDelta; } }
		/// <summary>
		/// This is the raw scaled delta of the current frame, not smoothed over several frames as
		/// it is in Unity.
		/// </summary>
		public static float smoothDeltaTime { get { return scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float fixedDeltaTime { get { return fixedDelta; } set { fixedDelta = value; } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			time = unscaledTime = fixedTime = scaledDelta = unscaledDelta = 0f;
			fixedDelta = 0.02f;
			timeScale = 1f;
			frameCount = 0;
			inFixed = false;
		}

		internal static void BeginFrame(float dt)
		{
			++frameCount;
			unscaledDelta = dt;
			// The frame delta is not clamped to maximumDeltaTime here as it is in Unity; only the
			// fixed-step accumulator in Frame is capped.
			scaledDelta = dt * timeScale;
			unscaledTime += dt;
			time += scaledDelta;
		}

		internal static void BeginFixed(float step)
		{
			inFixed = true;
			savedDelta = scaledDelta;
			fixedTime += step;
		}

		internal static void EndFixed() { inFixed = false; scaledDelta = savedDelta; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		// The simulated mouse's movement this frame: the first finger's, in pixels times the default sensitivity 0.1.
		static Vector2 mouseDelta;

		internal static void Reset() { axes.Clear(); pressed.Clear(); touchList.Clear(); mouseDelta = Vector2.zero; }

		internal static void TouchAt(int finger, Vector2 position)
		{
			int i = touchList.FindIndex(t => t.fingerId == finger);
			if (i < 0)
				touchList.Add(new Touch { fingerId = finger, position = position, phase = TouchPhase.Began });
			else
			{
				if (i == 0)
					mouseDelta += (position - touchList[0].position) * 0.1f;
				touchList[i] = new Touch { fingerId = finger, position = position, phase = TouchPhase.Moved };
			}
		}

		internal static void Release(int finger)
		{
			for (int i = 0; i < touchList.Count; ++i)
				if (finger < 0 || touchList[i].fingerId == finger)
					touchList[i] = new Touch { fingerId = touchList[i].fingerId, position = touchList[i].position, phase = TouchPhase.Ended };
		}

		internal static void EndFrame()
		{
			pressed.Clear();
			mouseDelta = Vector2.zero;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; ++i)
				touchList[i] = new Touch { fingerId = touchList[i].fingerId, position = touchList[i].position, phase = TouchPhase.Stationary };
		}

		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse X")
				return mouseDelta.x;
			if (axisName == "Mouse Y")
				return mouseDelta.y;
			return axes.TryGetValue(axisName, out var v) ? v : 0f;
		}
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Vector3 mousePosition { get { return touchList.Count > 0 ? (Vector3)touchList[0].position : Vector3.zero; } }
		public static bool GetMouseButton(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase == TouchPhase.Ended; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		internal static void SetSize(int w, int h)
		{
			width = w;
			height = h;
			orientation = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex); }
		public static Scene GetActiveScene() { return new Scene { buildIndex = Host.ActiveScene }; }
	}
}
