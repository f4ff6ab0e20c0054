using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources a frame after they are asked for, and hands them (or a copy) to
/// the caller unless the caller no longer wants them by then.
/// </summary>
public class AsynchronousLoadingManager : MonoBehaviour
{
	public static AsynchronousLoadingManager _instance;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// onLoaded gets the prefab, its copy when instantiate is set, or null if the path does not
	/// load. isStillWanted is asked first; false drops the request.
	/// </summary>
	public void RequestGameObjectLoad(string path, bool instantiate, Action<GameObject> onLoaded, Func<GameObject, bool> isStillWanted = null, bool highPriority = false)
	{
		// every request is served on the next frame, so highPriority changes nothing yet
		StartCoroutine(LoadCor(path, instantiate, onLoaded, isStillWanted));
	}

	private IEnumerator LoadCor(string path, bool instantiate, Action<GameObject> onLoaded, Func<GameObject, bool> isStillWanted)
	{
		yield return null;

		GameObject prefab = Resources.Load(path) as GameObject;
		if (isStillWanted != null && !isStillWanted(prefab))
		{
			yield break;
		}

		if (prefab == null)
		{
			FC.Debug.LogError("AsynchronousLoadingManager: could not load " + path);
		}

		GameObject go = (prefab != null && instantiate) ? Instantiate(prefab) : prefab;
		if (onLoaded != null)
		{
			onLoaded(go);
		}
	}
}
