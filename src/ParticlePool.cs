using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Child particle systems keyed by name, each with a RacingParticleDefinition; showing one moves and replays it.
/// </summary>
public class ParticlePool : MonoBehaviour
{
	Dictionary<string, ParticleSystem> systems;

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
		if (systems == null)
		{
			systems = new Dictionary<string, ParticleSystem>();
			for (int i = 0; i < NumberOfParticleSystems(); i++)
			{
				GameObject child = GetParticleGameObject(i);
				systems[child.name] = child.GetComponent<ParticleSystem>();
			}
		}

		ParticleSystem system = systems[name];
		system.transform.position = position;
		system.Stop();
		system.Play();
	}
}
