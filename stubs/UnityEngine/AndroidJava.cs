// Stand-in for Unity's Android/Java bridge: AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy and AndroidJNI.
// The "Java" side is the small set of device classes in stubs/Android, found by their Java class names and called
// by method name; a proxy is C# code that the Java side calls back by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		internal readonly object obj;
		internal readonly Type type;
		GCHandle handle;

		public AndroidJavaObject(string className, params object[] args)
		{
			type = JavaBridge.FindClass(className);
			obj = JavaBridge.Construct(type, JavaBridge.ToJava(args));
		}

		internal AndroidJavaObject(Type type, object obj)
		{
			this.type = type;
			this.obj = obj;
		}

		public void Call(string methodName, params object[] args)
		{
			JavaBridge.Call(obj, type, methodName, JavaBridge.ToJava(args));
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.Call(obj, type, methodName, JavaBridge.ToJava(args)));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			JavaBridge.Call(null, type, methodName, JavaBridge.ToJava(args));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return JavaBridge.ToCSharp<T>(JavaBridge.Call(null, type, methodName, JavaBridge.ToJava(args)));
		}

		public T GetStatic<T>(string fieldName)
		{
			var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
				throw new MissingFieldException(type.Name, fieldName);
			return JavaBridge.ToCSharp<T>(field.GetValue(null));
		}

		/// <summary>A handle to the Java object; zero for a class or a null object.</summary>
		public IntPtr GetRawObject()
		{
			if (obj == null)
				return IntPtr.Zero;
			if (!handle.IsAllocated)
				handle = GCHandle.Alloc(obj, GCHandleType.Weak);
			return GCHandle.ToIntPtr(handle);
		}

		public void Dispose()
		{
			if (handle.IsAllocated)
				handle.Free();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaBridge.FindClass(className), null)
		{
		}
	}

	/// <summary>C# code that implements a Java interface: Java calls reach the method of that name, private ones included.</summary>
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = javaInterface;
		}

		public virtual object Invoke(string methodName, object[] args)
		{
			for (var t = GetType(); t != null; t = t.BaseType)
			{
				var methods = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (JavaBridge.TryInvoke(methods.Where(m => m.Name == methodName), this, args, out object result))
					return result;
			}
			throw new MissingMethodException("No such proxy method: " + javaInterface + "." + methodName);
		}

		public override string ToString()
		{
			return "Proxy " + javaInterface;
		}
	}

	public static class AndroidJNI
	{
		/// <summary>Returns the calling thread's environment handle (every thread may call Java here).</summary>
		public static IntPtr AttachCurrentThread()
		{
			return new IntPtr(System.Environment.CurrentManagedThreadId);
		}

		public static int DetachCurrentThread()
		{
			return 0;
		}
	}

	/// <summary>Finds Java classes by name and calls Java members by name; used by the bridge and by the Java side.</summary>
	internal static class JavaBridge
	{
		static readonly Dictionary<string, Type> classes = typeof(JavaBridge).Assembly.GetTypes()
			.Select(t => (type: t, java: t.GetCustomAttribute<StandIns.Java.JavaClassAttribute>()))
			.Where(c => c.java != null)
			.ToDictionary(c => c.java.name, c => c.type);

		public static Type FindClass(string className)
		{
			if (classes.TryGetValue(className, out Type type))
				return type;
			throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
		}

		public static object Construct(Type type, object[] args)
		{
			if (TryInvoke(type.GetConstructors(), null, args, out object result))
				return result;
			throw new MissingMethodException("No constructor of " + type.Name + " takes these arguments");
		}

		/// <summary>
		/// Calls a Java method by name (static when target is null); a proxy target hands the call to its C# code.
		/// Every Java object also has java.lang.Object's hashCode.
		/// </summary>
		public static object Call(object target, Type type, string name, object[] args)
		{
			if (target is AndroidJavaProxy proxy)
				return ToJava(proxy.Invoke(name, args.Select(Wrap).ToArray()));
			var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			var methods = (target != null ? target.GetType() : type).GetMethods(flags).Where(m => m.Name == name);
			if (TryInvoke(methods, target, args, out object result))
				return result;
			if (target != null && name == "hashCode" && args.Length == 0)
				return target.GetHashCode();
			throw new MissingMethodException("java.lang.NoSuchMethodError: " + (target != null ? target.GetType() : type).Name + "." + name);
		}

		/// <summary>Calls a method of a Java object or proxy, as Java code does.</summary>
		public static object CallMethod(object target, string name, params object[] args)
		{
			return Call(target, target.GetType(), name, args);
		}

		/// <summary>Invokes the first method whose parameters take the arguments as they are.</summary>
		public static bool TryInvoke(IEnumerable<MethodBase> methods, object target, object[] args, out object result)
		{
			result = null;
			var method = methods.FirstOrDefault(m => Takes(m.GetParameters(), args));
			if (method == null)
				return false;
			try
			{
				result = method is ConstructorInfo c ? c.Invoke(args) : method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		static bool Takes(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
			{
				Type p = parameters[i].ParameterType;
				if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i]))
					return false;
			}
			return true;
		}

		/// <summary>C# arguments as Java sees them: a wrapped object is the Java object itself.</summary>
		public static object[] ToJava(object[] args)
		{
			return args == null ? new object[0] : args.Select(ToJava).ToArray();
		}

		static object ToJava(object value)
		{
			return value is AndroidJavaObject o ? o.obj : value;
		}

		/// <summary>A Java value as C# sees it: strings and primitives as they are, objects wrapped.</summary>
		static object Wrap(object value)
		{
			if (value == null || value is string || value.GetType().IsPrimitive)
				return value;
			return new AndroidJavaObject(value.GetType(), value);
		}

		public static T ToCSharp<T>(object value)
		{
			if (value == null)
				return default(T);
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			return (T)value;
		}
	}
}
