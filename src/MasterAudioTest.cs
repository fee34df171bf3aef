/*
 * Runtime test harness for Master Audio: buttons spawn at most one copy of a sound group prefab
 * under the Master Audio root, destroy it, or play two sounds by name.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MasterAudioTest : MonoBehaviour 
{
	[SerializeField]private Transform masterAudioRoot;

	[SerializeField]private MasterAudioGroup newGroupPrefab;
	private MasterAudioGroup instance;

	void OnGUI()
	{
		if (GUILayout.Button("Spawn audio") == true)
		{
			if (instance == null)
			{
				instance = Instantiate(newGroupPrefab);
				// Copying the prefab name drops the "(Clone)" suffix that Instantiate adds.
				instance.name = newGroupPrefab.name;;
				instance.transform.parent = masterAudioRoot;
			}
		}
		
		if (GUILayout.Button("Unspawn audio") == true)
		{
			if (instance)
			{
				Destroy(instance.gameObject);
				instance = null;
			}
		}
		
		if (GUILayout.Button("Play regular audio") == true)
		{
			PlaySound("TinderTownPopUp");
		}

		if (GUILayout.Button("Play spawned audio") == true)
		{
			PlaySound("GolfachuPopUp");
		}
	}
	
	void PlaySound(string soundName)
	{
		MasterAudio.PlaySoundAndForget(soundName);
	}
}
