// Stand-in for Unity's VR settings: no headset on this host, the flag is kept as set.
namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static bool enabled { get; set; }
	}
}
