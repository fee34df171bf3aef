/*
 * Resolves path strings to transforms, objects and components by walking one path segment at a
 * time from a root. Each overload without a root uses the caller as the root, and the
 * component-by-path lookups are built on the path walk. A failed lookup returns null or default
 * and logs an error naming the caller, the path or type, and the root.
 */
using UnityEngine;

namespace EvbeDex
{
	/// <summary>
	/// Looks up objects and components by "/"-separated paths below a root (the caller by
	/// default). A leading "/" starts from the roots of the caller's scene and ".." goes to the
	/// parent. Callers don't check for null, so a miss is logged as an error naming the caller.
	/// </summary>
	public static class Find
	{
		public static GameObject ChildByName(Object caller, string path)
		{
			return ChildByName(caller, caller, path);
		}

		public static GameObject ChildByName(Object caller, Object root, string path)
		{
			var found = ChildTransformByName(caller, root, path);
			return found == null ? null : found.gameObject;
		}

		public static Transform ChildTransformByName(Object caller, string path)
		{
			return ChildTransformByName(caller, caller, path);
		}

		public static Transform ChildTransformByName(Object caller, Object root, string path)
		{
			// The root may be a GameObject or a Component; GameObjectOf maps a Component to its
			// object.
			var current = GameObjectOf(root).transform;
			var parts = path.Split('/');
			// The walk stops once a step yields null, and the single error below reports the whole
			// path.
			for (int i = 0; i < parts.Length && current != null; i++)
			{
				if (i == 0 && parts[i] == "")
				{
					// A leading "/" makes the first part empty, and the next part is taken here as
					// a root object of the scene. Example: "/UI/Panel" splits into "", "UI" and
					// "Panel", which finds the scene root UI and then its child Panel.
					current = SceneRoot(current.gameObject, parts.Length > 1 ? parts[++i] : "");
				}
				else if (parts[i] == "..")
				{
					current = current.parent;
				}
				else if (parts[i] != "" && parts[i] != ".")
				{
					current = current.Find(parts[i]);
				}
			}
			if (current == null)
			{
				Debug.LogErrorFormat("{0}: no child \"{1}\" below {2}", caller, path, root);
			}
			return current;
		}

		static Transform SceneRoot(GameObject inScene, string name)
		{
			foreach (var root in inScene.scene.GetRootGameObjects())
			{
				if (root.name == name) return root.transform;
			}
			return null;
		}

		public static T ComponentOnChild<T>(Object caller, string path)
		{
			return ComponentOnChild<T>(caller, caller, path);
		}

		public static T ComponentOnChild<T>(Object caller, Object root, string path)
		{
			var child = ChildTransformByName(caller, root, path);
			// A missing child has already been logged, so the component lookup is skipped and no
			// second error appears.
			return child == null ? default(T) : ComponentOnGameObject<T>(caller, child);
		}

		public static T ComponentInChildren<T>(Object caller)
		{
			return ComponentInChildren<T>(caller, caller);
		}

		public static T ComponentInChildren<T>(Object caller, Object root)
		{
			// Passing true includes inactive children in the search.
			var found = GameObjectOf(root).GetComponentInChildren<T>(true);
			if (found == null)
			{
				Debug.LogErrorFormat("{0}: no {1} below {2}", caller, typeof(T).Name, root);
			}
			return found;
		}

		public static T ComponentOnGameObject<T>(Object target)
		{
			return ComponentOnGameObject<T>(target, target);
		}

		public static T ComponentOnGameObject<T>(Object caller, Object target)
		{
			// A null target yields default without being touched, and is logged like a missing
			// component.
			var found = target == null ? default(T) : GameObjectOf(target).GetComponent<T>();
			if (found == null)
			{
				Debug.LogErrorFormat("{0}: no {1} on {2}", caller, typeof(T).Name, target);
			}
			return found;
		}

		public static T ComponentOrCreate<T>(GameObject target) where T : Component
		{
			var found = target.GetComponent<T>();
			// Adds the component only when the object has none yet.
			return found != null ? found : target.AddComponent<T>();
		}

		static GameObject GameObjectOf(Object o)
		{
			// A Component maps to its GameObject; anything else is cast to GameObject.
			var component = o as Component;
			return component != null ? component.gameObject : (GameObject)o;
		}
	}
}
