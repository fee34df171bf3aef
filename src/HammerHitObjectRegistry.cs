/*
 * Builds a lookup of item settings from prefab GameObjects named type_item_index and registers
 * each prefab with the ObjectPool. RegisterGameObjects groups prefabs by the item part of the name
 * and takes the highest index as the sequence length. Size, scores, forces and flags are read only
 * from the index-1 prefab, gathered in side dictionaries and a bit mask, then written into the
 * Data structs in one final pass. Names whose second part is "particles" are pooled but get no
 * Data. Lookups go either by item name or by a full name, whose second underscore-separated part
 * is the key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class HammerHitObjectRegistry
{
	/// <summary>
	/// GetFullName fills this with a 1-based index, so stage 0 of item "sample" of type "food"
	/// becomes "food_sample_1".
	/// </summary>
	public const string itemNameTemplate = "{0}_{1}_{2}";
	public const string particleTemplate = "{0}_particles";
	public const string hitSoundTemplate = "{0}_hit";

	private Dictionary<string, Data> data;
	private ObjectPool objectPool;

	/// <summary>
	/// Bit values for settingsMask; each setting has its own bit, so all of them fit in one int per
	/// item.
	/// </summary>
	int flagIsBonusSpawner = 1;
	int flagIsTrap = 2;
	int flagIsTicket = 4;
	int flagIsTimeBonus = 8;
	int flagIsDestructable = 16;
	int flagDoesGiveScorePerHit = 32;
	int flagIsSingleInstanceAllowedOnTable = 64;

	/// <summary>
	/// Value type: the lookup methods return a copy, so changing a returned Data does not change
	/// the registry.
	/// </summary>
	public struct Data
	{
		public string itemName;
		public string type;
		public int sequenceLength;
		public int score;
		public int perHitScore;
		public float breakableForce;
		public float itemRadius;
		public bool spawnsBonusObjects;
		public bool isTrap;
		public bool isTicket;
		public bool isTimeBonus;
		public bool isDestructable;
		public bool doesGiveScorePerHit;
		public bool isSingleIntanceAllowedOnTable;
		public float squashFactor;
		public float hammerStickToTableFactor;

		/// <summary>
		/// Defaults: destructable, hammer stick factor 1, everything else zero or false.
		/// </summary>
		public Data(string name, string type)
		{
			itemName = name;
			this.type = type;
			sequenceLength = 0;
			itemRadius = 0f;
			score = 0;
			perHitScore = 0;
			breakableForce = 0;
			spawnsBonusObjects = false;
			isTrap = false;
			isTicket = false;
			isTimeBonus = false;
			isDestructable = true;
			doesGiveScorePerHit = false;
			isSingleIntanceAllowedOnTable = false;
			squashFactor = 0f;
			hammerStickToTableFactor = 1f;
		}

		public string GetFullName(int forIndex)
		{
			return string.Format(itemNameTemplate, type, itemName, forIndex + 1);
		}

		public string particleSystemName
		{
			get { return string.Format(HammerHitObjectRegistry.particleTemplate, type); }
		}

		public string hitSound
		{
			get { return string.Format(HammerHitObjectRegistry.hitSoundTemplate, type); }
		}
	}

	public HammerHitObjectRegistry ()
	{
	}

	public void RegisterGameObjects(GameObject[] gos) 
	{
		// Replaces any earlier registration. Names are lower-cased and split on '_'. A name with
		// fewer than two parts throws at nameSplit[1], and a non-particle name needs a numeric
		// third part for int.Parse.
		data = new Dictionary<string, Data>(gos.Length);
		objectPool = ObjectPool.instance;

		Dictionary<string, float> itemRadii = new Dictionary<string, float>(gos.Length);
		Dictionary<string, int> seqLengths = new Dictionary<string, int>(gos.Length);
		Dictionary<string, int> scores = new Dictionary<string, int>(gos.Length);
		Dictionary<string, int> perHitScores = new Dictionary<string, int>(gos.Length);
		Dictionary<string, float> breakableForces = new Dictionary<string, float>(gos.Length);
		Dictionary<string, float> squashFactors = new Dictionary<string, float>(gos.Length);
		Dictionary<string, float> hammerStickToTableFactors = new Dictionary<string, float>(gos.Length);
		Dictionary<string, int> settingsMask = new Dictionary<string, int>(gos.Length);
		string[] itemNames = new string[gos.Length];
		int itemNameIterator = 0;
		foreach(GameObject go in gos)
		{
			string[] nameSplit = go.name.ToLower().Split(new char[1]{'_'});
			if(nameSplit[1] == "particles")
			{
				RegisterParticleSystem(go, nameSplit);
			}		
			else
			{
				string type = nameSplit[0];
				string itemName = nameSplit[1];
				int index = int.Parse(nameSplit[2]);

				// The first prefab seen for an item sets its defaults: force 50, squash 0.5, stick
				// factor 1 and only the destructable flag. It also takes a slot in itemNames,
				// which keeps registration order for the final pass.
				if(!data.ContainsKey(itemName))
				{
					data.Add(itemName, new Data(itemName, type));
					seqLengths.Add(itemName, 0);
					itemRadii.Add(itemName, 0);
					scores.Add(itemName, 0);
					perHitScores.Add(itemName, 0);
					breakableForces.Add(itemName, 50);
					squashFactors.Add(itemName, 0.5f);
					hammerStickToTableFactors.Add(itemName, 1);
					settingsMask.Add(itemName, flagIsDestructable);
					itemNames[itemNameIterator] = itemName;
					itemNameIterator++;
				}

				// The sequence length is the largest index seen, so parts 1, 2 and 3 give 3 in any
				// order.
				seqLengths[itemName] = Math.Max(index, seqLengths[itemName]);

				// Only the first stage supplies the radius and settings; the HammerHitObject
				// values of other stages are not read.
				if(index == 1)
				{
					Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
					float maxExtentRenderer = 0f;
					for(int i = 0; i < renderers.Length; i++)
					{
						// The radius is the largest world-space x half-extent among the renderers;
						// with no renderers it stays 0.
						if(renderers[i].bounds.extents.x > maxExtentRenderer)
						{	
							maxExtentRenderer = renderers[i].bounds.extents.x;
						}
					}
					itemRadii[itemName] = maxExtentRenderer;

					HammerHitObject hitObject = go.GetComponent<HammerHitObject>();
					// Without a HammerHitObject the defaults set above stay in place.
					if(hitObject != null)
					{
						int mask = 0;
						mask |= hitObject.spawnsBonusObjects ? flagIsBonusSpawner : 0;
						mask |= hitObject.isTrap ? flagIsTrap : 0;
						mask |= hitObject.isTicket ? flagIsTicket : 0;
						mask |= hitObject.isTimeBonus ? flagIsTimeBonus : 0;
						mask |= hitObject.isDestructable ? flagIsDestructable : 0;
						mask |= hitObject.doesGiveScorePerHit ? flagDoesGiveScorePerHit : 0;
						mask |= hitObject.isSingleIntanceAllowedOnTable ? flagIsSingleInstanceAllowedOnTable : 0;
						settingsMask[itemName] = mask;

						scores[itemName] = hitObject.score;
						perHitScores[itemName] = hitObject.perHitScore;
						breakableForces[itemName] = hitObject.breakableForce;
						squashFactors[itemName] = hitObject.squashFactor;
						hammerStickToTableFactors[itemName] = hitObject.hammerStickToTableFactor;
					}
				}

				// Registered under the lower-cased name, which matches what GetFullName builds
				// from the lower-cased type and item parts.
				objectPool.AddNewObjectToBePooled(go, go.name.ToLower(), 7);
			}
		}

		// Struct values in a Dictionary cannot be changed in place, so each Data is copied out,
		// filled in and stored back.
		for(int i = 0; i < itemNameIterator; i ++)
		{
			string itemName = itemNames[i];
			Data d = data[itemName];
			d.itemRadius = itemRadii[itemName];
			d.sequenceLength = seqLengths[itemName];
			d.score = scores[itemName];
			d.perHitScore = perHitScores[itemName];
			d.breakableForce = breakableForces[itemName];
			d.squashFactor = squashFactors[itemName];
			d.hammerStickToTableFactor = hammerStickToTableFactors[itemName];
			int mask = settingsMask[itemName];
			// Each flag is decoded by testing its bit. For example, a mask of 48 sets only
			// isDestructable and doesGiveScorePerHit.
			d.spawnsBonusObjects = (mask & flagIsBonusSpawner) > 0;
			d.isTrap = (mask & flagIsTrap) > 0;
			d.isTicket = (mask & flagIsTicket) > 0;
			d.isTimeBonus = (mask & flagIsTimeBonus) > 0;
			d.isDestructable = (mask & flagIsDestructable) > 0;
			d.doesGiveScorePerHit = (mask & flagDoesGiveScorePerHit) > 0;
			d.isSingleIntanceAllowedOnTable = (mask & flagIsSingleInstanceAllowedOnTable) > 0;
			data[itemName] = d;
		}
	}

	// full name: food_sample_1
	// type = food
	// name = sample
	// parentIndex = 1
	public Data GetDataFromName(string name)
	{
		// The key is the lower-cased item part alone, such as "sample"; an unknown name throws
		// KeyNotFoundException.
		return data[name];
	}

	public Data GetDataFromFullName(string fullName)
	{
		Validate(fullName);
		// Only the second part is used, so the type and index in the full name are not checked
		// here.
		string[] nameSplit = fullName.ToLower().Split(new char[1]{'_'});
		return data[nameSplit[1]];
	}

	public Data GetDataFromGameObject(GameObject go)
	{
		return GetDataFromFullName(go.name);
	}

	void Validate(string fullName)
	{
	}

	void RegisterParticleSystem(GameObject go, string[] nameSplit)
	{
		objectPool.AddNewObjectToBePooled(go, go.name.ToLower(), 1);
	}


	public void Destroy()
	{
		// After this, any lookup throws until RegisterGameObjects runs again.
		data = null;
	}
}
