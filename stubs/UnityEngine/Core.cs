// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour and MonoBehaviour with
// Unity's null semantics, hierarchy, active state, message order, Instantiate's copy and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects count as null once their destroyed flag is set, and GameObject keeps its components
	/// in a list with the Transform first. GameObject reports registration, added components,
	/// activation and enabling to Host, which sends Awake, OnEnable and OnDisable. Messages finds
	/// methods by name through reflection and caches what it finds. Instantiate copies a hierarchy
	/// through Cloner while Host is suspended, then registers and activates the copies, so Awake on
	/// a copy runs only after all of its fields are copied.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj)
				Host.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (obj)
				Host.DestroyNow(obj);
		}
		/// <summary>
		/// For a child object this marks its root, so the whole hierarchy survives a scene load;
		/// Unity accepts only root objects or their components and otherwise warns without keeping
		/// anything.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
						found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene, keepOnLoad, activated;
		bool active = true;
		Transform xform;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return xform; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (xform.parent == null || xform.parent.gameObject.activeInHierarchy); } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(new Transform());
			inScene = !Host.BuildingPrefab;
			Host.Register(this);
			foreach (var t in components)
				AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform t)
			{
				if (xform != null)
				{
					components.Remove(xform);
					t.ReplaceOf(xform);
					xform.destroyed = true;
				}
				xform = t;
				components.Insert(0, t);
			}
			else
				components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			Host.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// Only the first type of each RequireComponent attribute is added here, while Unity
			// also adds the second and third types that the attribute can name.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (type.IsSubclassOf(typeof(Transform)))
				return c;
			Host.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(xform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (var child in t.children.ToArray())
				Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = xform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public bool CompareTag(string value) { return tag == value; }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= Messages.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				UnityEngine.Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (var go in Host.SceneObjects())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null))
					continue;
				if (parts.Length == 1)
					return go;
				var t = go.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }
		public bool CompareTag(string value) { return owner.tag == value; }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				Host.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
		internal void SetEnabledSilently(bool value) { isEnabled = value; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableSent;
		internal readonly List<Coroutine> routines = new List<Coroutine>();
		internal readonly List<(string method, float due)> invokes = new List<(string, float)>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			if (!gameObject.activeInHierarchy)
			{
				UnityEngine.Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return co;
			}
			routines.Add(co);
			co.Advance();
			return co;
		}
		public void StopAllCoroutines() { foreach (var co in routines.ToArray()) co.Stop(); }

		public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time)); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			// Unity leaves the name of a new ScriptableObject empty; this stub names it after its
			// type.
			so.name = type.Name;
			Messages.Send(so, "Awake", null);
			Messages.Send(so, "OnEnable", null);
			return so;
		}
	}

	/// <summary>Finds and calls message methods by name (private ones and those of base classes too).</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var found))
				return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).OrderBy(m => m.GetParameters().Length).LastOrDefault();
			return cache[(type, name)] = found;
		}

		internal static object Call(object target, string name, object arg)
		{
			var m = Find(target.GetType(), name);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				UnityEngine.Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Send(object target, string name, object arg)
		{
			var m = Find(target.GetType(), name);
			if (m == null)
				return false;
			object result = Call(target, name, arg);
			if (result is IEnumerator routine && target is MonoBehaviour mb && mb)
				mb.StartCoroutine(routine);
			return true;
		}
	}

	/// <summary>Deep copy of a hierarchy as Instantiate makes it: new components, serialised fields copied.</summary>
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				return copy;
			}
			var sourceGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			var made = new List<GameObject>();
			GameObject root;
			using (Host.Suspend())
			{
				root = CopyTree(sourceGo.transform, map, made);
				root.name = sourceGo.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src && src.GetType() != typeof(Transform))
						CopyFields(src, (Component)pair.Value, map);
				if (position.HasValue)
					root.transform.position = position.Value;
				if (rotation.HasValue)
					root.transform.rotation = rotation.Value;
			}
			foreach (var go in made)
				Host.Register(go);
			Host.Activate(made);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(Transform src, Dictionary<object, object> map, List<GameObject> made)
		{
			var s = src.gameObject;
			var go = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			go.inScene = true;
			made.Add(go);
			map[s] = go;
			if (!s.activeSelf)
				go.SetActive(false);
			foreach (var c in s.components)
			{
				if (c.destroyed)
					continue;
				Component copy = c is Transform && c.GetType() == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (copy != go.transform)
					go.Attach(copy);
				map[c] = copy;
				if (c is Behaviour b)
					((Behaviour)copy).SetEnabledSilently(b.enabled);
			}
			go.transform.localPosition = src.localPosition;
			go.transform.localRotation = src.localRotation;
			go.transform.localScale = src.localScale;
			foreach (var child in src.children)
				CopyTree(child, map, made).transform.SetParent(go.transform, false);
			return go;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == engine;
				foreach (var f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.GetCustomAttribute<NonSerializedAttribute>() != null || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					if (engineType && !IsPlain(f.FieldType))
						continue;
					object value = Copy(f.GetValue(src), f.FieldType, map);
					if (value != Skip)
						f.SetValue(dst, value);
				}
			}
		}

		static readonly object Skip = new object();

		static bool IsPlain(Type t)
		{
			if (t.IsArray)
				return IsPlain(t.GetElementType());
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static object Copy(object value, Type type, Dictionary<object, object> map)
		{
			if (value == null || value is string || type.IsPrimitive || type.IsEnum)
				return value;
			if (value is Object o)
				return o && map.TryGetValue(o, out var mapped) ? mapped : value;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; ++i)
					copy.SetValue(Copy(array.GetValue(i), array.GetType().GetElementType(), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				var elementType = value.GetType().GetGenericArguments()[0];
				foreach (var item in list)
					copy.Add(Copy(item, elementType, map));
				return copy;
			}
			if (value.GetType().IsValueType)
				return value;
			if (value.GetType().GetCustomAttribute<SerializableAttribute>() != null)
			{
				var copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map);
				return copy;
			}
			return Skip;
		}
	}
}
