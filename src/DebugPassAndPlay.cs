/*
 * Removes its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class DebugPassAndPlay : MonoBehaviour
{
	private void Start()
	{
		Object.Destroy(base.gameObject);
	}
}
