using UnityEngine;
using System;

namespace android.content
{
    public class ServiceConnection : AndroidJavaProxy
    {
        private const int BIND_AUTO_CREATE = 1;

        public event Action onDisconnected;
        public event Action<android.os.IBinder> onConnected;

        public ServiceConnection() : base("android.content.ServiceConnection") { }

        void onServiceDisconnected(AndroidJavaObject name)
        {
            if (onDisconnected != null)
                onDisconnected();
        }

        void onServiceConnected(AndroidJavaObject name, AndroidJavaObject binder)
        {
            if (onConnected != null)
                onConnected(new os.IBinder(binder));
        }

        string toString()
        {
            return ToString();
        }

        static bool thatWasMe;

        int hashCode()
        {
            thatWasMe = true;
            return GetHashCode();
        }

        bool equals(AndroidJavaObject o)
        {
            thatWasMe = false;
            o.Call<int>("hashCode");
            return thatWasMe;
        }

        bool bound;

        /// <summary>
        /// Bind the specified activity and intentName, equivalent to doing
        /// unityActivity.bindService(new Intent(intentName)..., this, 1);
        /// </summary>
        /// <param name="activity">This will normally be your app's UnityPlayerActivity instance.</param>
        /// <param name="intentName">Name of the Intent action to bind to.</param>
        /// <param name="intentPackageName">Package name of desired Intent to bind to (it may resolve to more than one...).</param>
        public bool Bind(AndroidJavaObject activity, string intentName, string intentPackageName)
        {
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", intentName);
            intent.Call<AndroidJavaObject>("setPackage", intentPackageName);

            // Query for Services
            AndroidJavaObject pm = activity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject result = pm.Call<AndroidJavaObject>("queryIntentServices", intent, 0);

            if (result.Call<bool>("isEmpty"))
            {
                intent.Dispose();
                return false;
            }

            // The connection may be told of the service, and unbind, before bindService returns here.
            bound = true;
            bound = activity.Call<bool>("bindService", intent, this, BIND_AUTO_CREATE) && bound;

            intent.Dispose();

            return bound;
        }
        public bool Bind(AndroidJavaObject activity, AndroidJavaObject serviceIntent, int flags)
        {
            bound = activity.Call<bool>("bindService", serviceIntent, this, flags);
            return bound;
        }

        /// <summary>
        /// Unbind the specified activity, is equivalent to doing unityActivity.unbindService(this)... IF you are "bound".
        /// </summary>
        /// <param name="activity">You probably only ever need to pass your UnityPlayerActivity instance.</param>
        public void Unbind(AndroidJavaObject activity)
        {
            if (!bound)
                return;

            activity.Call("unbindService", this);
            bound = false;
        }
    }
}
