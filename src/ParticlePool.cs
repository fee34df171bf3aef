using UnityEngine;

/// <summary>
/// Child particle systems keyed by name (issue "Tilt-car race" completes it).
/// </summary>
public class ParticlePool : MonoBehaviour
{
	public int NumberOfParticleSystems()
	{
		return transform.childCount;
	}

	public GameObject GetParticleGameObject(int index)
	{
		return transform.GetChild(index).gameObject;
	}

	public void showParticleSystemAt(string name, Vector3 position)
	{
	}
}
