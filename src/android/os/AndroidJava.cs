/*
 * Provides C# mirrors of a few android.os classes, built on Unity's AndroidJavaClass,
 * AndroidJavaObject and AndroidJavaProxy. Environment and Build call Java statics and cache the
 * class handle or the SDK level after the first call. IBinder and Parcel wrap existing Java
 * objects in their jo field and forward each method by name. Binder is a proxy that lets Java send
 * binder transactions to C#: codes in the user range go to onTransact, and other codes go to a
 * real android.os.Binder.
 */
using UnityEngine;
using System;

namespace android.os
{
    public static class Environment 
    {
        static UnityEngine.AndroidJavaClass clazz;

        public static UnityEngine.AndroidJavaClass getClass() 
        {
            // Created on first use and reused by every later call.
            if (clazz == null) 
            {
                clazz = new UnityEngine.AndroidJavaClass("android.os.Environment");
            }
            return clazz;
        }

        public static string getExternalStorageState() 
        {
            return getClass().CallStatic<string>("getExternalStorageState");
        }

        public static UnityEngine.AndroidJavaObject getExternalStorageDirectory() 
        {
            return getClass().CallStatic<UnityEngine.AndroidJavaObject>("getExternalStorageDirectory");
        }
    }

    public static class Build
    {
        static int sdkVersion = -1;

        public static int GetSdkVersion() 
        {
            // -1 means the level has not been read yet. The first call reads
            // Build.VERSION.SDK_INT, and the using block disposes the temporary class handle.
            if (sdkVersion < 0) 
            {
                using (var version = new UnityEngine.AndroidJavaClass("android.os.Build$VERSION")) 
                {
                    sdkVersion = version.GetStatic<int>("SDK_INT");
                }
            }
            return sdkVersion;
        }
    }

    public class IBinder
    {
        /// <summary>
        /// These match android.os.IBinder. User-defined call codes must lie between
        /// FIRST_CALL_TRANSACTION and LAST_CALL_TRANSACTION.
        /// </summary>
        public const int FIRST_CALL_TRANSACTION = 0x00000001;
        public const int LAST_CALL_TRANSACTION = 0x00ffffff;
        public const int INTERFACE_TRANSACTION = ('_'<<24 | 'N'<<16 | 'T'<<8 | 'F');
        public const int FLAG_ONEWAY = 0x00000001;

        public UnityEngine.AndroidJavaObject jo;

        public IBinder(UnityEngine.AndroidJavaObject obj) 
        {
            jo = obj;
        }

        /// <summary>
        /// data must be non-null; reply may be null (one-way calls).
        /// </summary>
        public bool transact(int code, Parcel data, Parcel reply, int flags) 
        {
            // A null reply is passed to Java as null, which one-way calls allow.
            return jo.Call<bool>("transact", code, data.jo, reply == null ? null : reply.jo, flags);
        }

    }

    public class Binder : UnityEngine.AndroidJavaProxy 
    {
        public UnityEngine.AndroidJavaObject token;

        /// <summary>
        /// The proxy implements the Java android.os.IBinder interface. The separate
        /// android.os.Binder token provides the default behaviour for calls this class does not
        /// handle.
        /// </summary>
        public Binder() : base("android.os.IBinder")
        {
            token = new UnityEngine.AndroidJavaObject("android.os.Binder");
        }

        int hashCode()
        {
            return token.Call<int>("hashCode");
        }

        bool transact(int code, UnityEngine.AndroidJavaObject _data, UnityEngine.AndroidJavaObject _reply, int flags) 
        {
            // Codes in the user range are wrapped as Parcels and passed to onTransact. System
            // codes such as INTERFACE_TRANSACTION go straight to the token.
            if (code >= IBinder.FIRST_CALL_TRANSACTION && code <= IBinder.LAST_CALL_TRANSACTION) 
            {
                return onTransact(code, new Parcel(_data), new Parcel(_reply), flags);
            }
            else 
            {
                return token.Call<bool>("transact", code, _data, _reply, flags);
            }
        }

        /// <summary>
        /// By default this forwards to the token; subclasses override it to read data and write the
        /// reply.
        /// </summary>
        protected virtual bool onTransact(int code, Parcel data, Parcel reply, int flags) 
        {
            return token.Call<bool>("transact", code, data.jo, reply.jo, flags);
        }
    }

    public class Parcel 
    {
        public static UnityEngine.AndroidJavaClass clazz;

        public UnityEngine.AndroidJavaObject jo;

        public Parcel(UnityEngine.AndroidJavaObject obj)
        {
            jo = obj;
        }

        /// <summary>
        /// Parcels come from Android's pool. Each one obtained should be returned with recycle once
        /// its contents have been used, and should not be touched afterwards.
        /// </summary>
        public static Parcel obtain() 
        {
            if (clazz == null) 
            {
                clazz = new UnityEngine.AndroidJavaClass("android.os.Parcel");
            }
            return new Parcel(clazz.CallStatic<UnityEngine.AndroidJavaObject>("obtain"));
        }

        public void recycle() 
        {
            jo.Call("recycle");
        }

        /// <summary>
        /// Callers write the interface token before any arguments, and the receiving side checks it
        /// with enforceInterface.
        /// </summary>
        public void writeInterfaceToken(string interfaceName) 
        {
            jo.Call("writeInterfaceToken", interfaceName);
        }

        public void writeInt(int val) 
        {
            jo.Call("writeInt", val);
        }

        public void writeLong(long val) 
        {
            jo.Call("writeLong", val);
        }

        public void writeString(string val) 
        {
            jo.Call("writeString", val);
        }

       public void writeStrongBinder(UnityEngine.AndroidJavaObject val) 
        {
            jo.Call("writeStrongBinder", val);
        }

        public void writeStrongBinder(Binder val) 
        {
            jo.Call("writeStrongBinder", val);
        }

        /// <summary>
        /// On a reply parcel, call this before reading any results; it raises an exception if the
        /// remote call reported one.
        /// </summary>
        public void readException() 
        {
            jo.Call("readException");
        }

        public int readInt() 
        {
            return jo.Call<int>("readInt");
        }

        public string readString()     
        {
            return jo.Call<string>("readString");
        }

        public void enforceInterface(string interfaceName) 
        {
            jo.Call("enforceInterface", interfaceName);
        }
    }

}
