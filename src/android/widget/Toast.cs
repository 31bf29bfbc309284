using UnityEngine;

namespace android.widget
{
    /// <summary>
    /// Simple JNI android.widget.Toast wrapper. Can show custom toast text messages.
    /// </summary>
    public class Toast
    {
        /// <summary>
        /// Show text for a short period of time.
        /// </summary>
        public const int LENGTH_SHORT = 0;

        /// <summary>
        /// Show text for a long period of time.
        /// </summary>
        public const int LENGTH_LONG = 1;


        private const string CLASS_NAME = "android.widget.Toast";
        private static AndroidJavaClass clazz;

        public Toast()
        {
        }


        /// <summary>
        /// Gets the class.
        /// </summary>
        /// <returns>The class.</returns>
        public static AndroidJavaClass getClass()
        {
            if (clazz == null)
            {
                clazz = new AndroidJavaClass(CLASS_NAME);
            }
            return clazz;
        }

        /// <summary>
        /// Show the specified text for the given duration. Length should be either LENGTH_SHORT or LENGTH_LONG.
        /// </summary>
        /// <returns>The text.</returns>
        /// <param name="text">Text.</param>
        /// <param name="duration">Duration.</param>
        public static void showText(string text, int duration = LENGTH_SHORT)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            try
            {
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        var toast = getClass().CallStatic<AndroidJavaObject>("makeText", currentActivity, text, duration);
                        toast.Call("show");
                    }));
            }
            finally
            {
                if (unityPlayer != null)
                    unityPlayer.Dispose();
            }
        }
    }
}
