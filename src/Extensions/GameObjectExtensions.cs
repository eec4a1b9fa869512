/*
 * Unity helpers that fetch a component or add it when absent, test whether one is attached, and
 * destroy every child of a transform.
 */
using UnityEngine;

namespace Extensions
{
	public static class GameObjectExtensions
	{
		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T> ();
			if (component == null) {
				component = gameObject.AddComponent<T> ();
			}
			return component;
		}

		public static bool HasComponent<T>(this GameObject gameObject) where T : Component
		{
			if (gameObject.GetComponent<T> () != null) {
				return true;
			}
			return false;
		}

		public static void DestroyAllChild (this Transform trans)
		{
			// Destroy is deferred to the end of the frame, so the child list stays intact while
			// this loop walks it.
			foreach (Transform child in trans) {
				Object.Destroy (child.gameObject);
			}
		}

		public static void DestroyAllChild (this RectTransform trans)
		{
			foreach (Transform child in trans) {
				Object.Destroy (child.gameObject);
			}
		}
	}
}
