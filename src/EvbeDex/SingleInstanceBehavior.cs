using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvbeDex
{
	/// <summary>
	/// A MonoBehaviour of which a scene holds one instance. The instance is set on Awake (a newly
	/// loaded scene's instance takes over) and cleared on OnDestroy; before Awake, or while its
	/// object is inactive, Instance finds it in the loaded scenes.
	/// </summary>
	public class SingleInstanceBehavior<T> : MonoBehaviour where T : SingleInstanceBehavior<T>
	{
		protected static T instance;

		public static T Instance
		{
			get { return GetInstance(); }
		}

		/// <summary>
		/// Null when no loaded scene holds one.
		/// </summary>
		public static T GetInstance()
		{
			if (instance == null)
			{
				instance = FindInLoadedScenes();
			}
			return instance;
		}

		static T FindInLoadedScenes()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				var scene = SceneManager.GetSceneAt(i);
				if (!scene.isLoaded) continue;
				foreach (var root in scene.GetRootGameObjects())
				{
					var found = root.GetComponentInChildren<T>(true);
					if (found != null) return found;
				}
			}
			return null;
		}

		public virtual void Awake()
		{
			instance = (T)this;
		}

		public virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}

	/// <summary>
	/// A MonoBehaviour of which one instance lives across scene loads (in a scene that stays
	/// loaded): the first instance keeps the place, and a later copy destroys itself.
	/// </summary>
	public class SingletonBehavior<T> : SingleInstanceBehavior<T> where T : SingletonBehavior<T>
	{
		public override void Awake()
		{
			if (instance != null && instance != this)
			{
				Debug.LogWarningFormat("Destroying duplicate {0} on {1}", typeof(T).Name, name);
				Destroy(gameObject);
				return;
			}
			base.Awake();
		}
	}

	/// <summary>
	/// A plain class with one lazily made instance.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}
}
