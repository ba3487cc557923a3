// Stand-in for the Unity engine (headless): Gizmos (editor drawing, does nothing).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
