using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class HammerWaveManager : MonoBehaviour
{
    private int currentWave;
    private int currentWaveTable;

	public const float distToHammer = 0.63f; // 0.63f   this is the approximiate distance from the hammer that the items spawn at (from center of hammer to center of hammered item)
    public const float tableHeight = 0.599f; // 0.599f   this is the height of every spawned item
    public const float maxAllowedAngle = 120; // 120 is the max allowed angle - even for waves that are not using 'rotator walls'

    private HammerHitObjectSpawner spawner;
    private GameObject currentWaveHolder;

    private float anglesPerUnit; // angles that an object subtends at a distance HammerWaveManager.distToHammer with actual radius 'r' should be 2*atan(r/d). But this is approximated to r/d

    private HammerWaveConfig[] config;
    private HammerWaveConfig currentWaveConfig;
    public float defaultAngleWidth = 120;
    public int defaultMaxSlots = 99;
    public int defaultNumTables = 1;

    //MONOBEHAVIOUR

    //THIS GETS CALLED ONLY ONCE!
    private void Awake() {
        spawner = new HammerHitObjectSpawner();

        //0.010995574f was Angle y for (1cm x distance )
        var angles = 0.010995574f;
        anglesPerUnit = 1f / angles;

		HammerWaveConfig[] configArray = GetComponentsInChildren<HammerWaveConfig>();
		config = new HammerWaveConfig[configArray.Length];
		for (int i = 0; i < configArray.Length; i++) {
			var waveNum = configArray[i].waveNumber;
			if(waveNum < 0 || waveNum >= config.Length || config[waveNum]!=null)
			{
				throw new System.Exception("Invalid WaveNumber on HammerWaveConfig object!");
			}
			config[configArray[i].waveNumber] = configArray[i];
		}
    }

    public void NewTable() {
		if (currentWaveConfig == null) {
			SpawnNextWave ();
		} else {
			SpawnNextTable ();
		}
    }

    // INTERNAL FUNCTIONS
    private void SpawnNextWave() {
        if (currentWave >= config.Length) {
            Debug.Log("~~~ END OF WAVES ~~~");
            return;
        }
        Debug.Log("~~~ INITIATING WAVE NUMBER " + currentWave + " ~~~");

        currentWaveConfig = config[currentWave];
		currentWaveTable = 0;
        currentWave++;

		SpawnNextTable ();
    }

    private void SpawnNextTable() {
		//clear old stuff
		this.ClearCurrentTable ();
		//go to next table
		currentWaveTable++;
		//spawn more waves when out of tables
        if (currentWaveTable > currentWaveConfig.numTables) {
			SpawnNextWave ();
        } else {
			SpawnTable ();
        }
    }

	public void ClearCurrentTable()
	{
		if (currentWaveHolder != null) {
			bool pop = false;
			var hammerObjects = currentWaveHolder.GetComponentsInChildren<HammerHitObjectController> (includeInactive:true);
			for (int i = 0; i < hammerObjects.Length; i++) {
				bool anotherPop = hammerObjects [i].DestroyHitObjects ();
				pop = pop || anotherPop;
			}
			Destroy(currentWaveHolder);
			currentWaveHolder = null;
			if (pop) {
				MasterAudio.PlaySound3DAtTransformAndForget("Smoke", this.transform);
			}
		}
	}

	public bool IsCurrentTableEmpty()
	{
		bool empty = true;
		if (currentWaveHolder != null) {
			var hammerObjects = currentWaveHolder.GetComponentsInChildren<HammerHitObjectController> (includeInactive:true);
			for (int i = 0; i < hammerObjects.Length; i++) {
				empty = empty && hammerObjects [i].IsHitObjectSmashed ();
				if (!empty) {
					return false;
				}
			}
			return empty && !EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.IsTrapped ();	
		}
		return true;
	}

    private void SpawnTable()
    {
        var table = new GameObject(string.Format("Wave{0}_table{1}",currentWaveTable,currentWaveTable));
        table.transform.SetParent(transform);

        // random items
        int numItems;
        numItems = Random.Range(currentWaveConfig.minSlots, currentWaveConfig.maxSlots+1);


        float maxAngleOfEntryInTable = currentWaveConfig.angleWidth > 0 ? Mathf.Min(currentWaveConfig.angleWidth, maxAllowedAngle) : maxAllowedAngle ;



		// varibles to help with distribution
		string[] itemNames = new string[numItems];
		float[] itemAngleRadiusSubtended = new float[numItems];
		float[] distanceBetweenItems = new float[numItems];
		float[] spicyDistanceBetweenItems = new float[numItems];


        var minSpacing = currentWaveConfig.minItemSpacing;
        var spicySpacing = currentWaveConfig.maxItemSpacing - currentWaveConfig.minItemSpacing; //max x means x+1 positions will be available after hammer hit

        float accumalationAngle = 0;
        float accumalationAngleForSpicy = 0;


		var game = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;


		List<string> spawnedItemNames = new List<string> ();
		for (int i=0; i<numItems ; i++) {
			//Setup HammerHitObject Names


			string name = GetRandomObjectNameFromList (currentWaveConfig.allowedItems);

			var data = game.DataFromName (name);
			if (data.isSingleIntanceAllowedOnTable) {
				for (int attempts = 0; spawnedItemNames.Contains (name) && attempts < 10; attempts++) {
					name = this.GetRandomObjectNameFromList (currentWaveConfig.allowedItems);
				}
				if (game.DataFromName (name).isSingleIntanceAllowedOnTable) {
					spawnedItemNames.Add (name);
				}
			}



			itemNames [i] = name;
			itemAngleRadiusSubtended[i] = game.DataFromName(itemNames[i]).itemRadius * anglesPerUnit;
			distanceBetweenItems [i] = i < numItems - 1 ? minSpacing : 0; //these gaps will always be pressent
			spicyDistanceBetweenItems [i] = 0; //those gaps will be distrubited unevenly

			accumalationAngle += 2 * itemAngleRadiusSubtended [i] + distanceBetweenItems[i];
			if (i < numItems && accumalationAngle > maxAngleOfEntryInTable) {
				numItems = i;
				break;
			}
		}

		if (numItems > 1) {
			//Cap maxSpicyness;
			var pool = Mathf.Max(spicySpacing*numItems,0);
			if (accumalationAngle + pool > maxAngleOfEntryInTable) {
				pool = maxAngleOfEntryInTable - accumalationAngle;
			}
			//Assign spicyness distrubition
			var tries = numItems + 2;
			while(pool > 0f && --tries > 0){
				//give additional spacing
				var index = Random.Range (0, numItems);
				var spicylyApplied = Mathf.Min (spicySpacing - spicyDistanceBetweenItems [index], Random.Range (0f, spicySpacing));
				spicyDistanceBetweenItems [index] += spicylyApplied;
				pool -= spicylyApplied;
			}

		}

		float spawnedItemDelayAdditionalTime = 0.05f;
		float iHHOWaveDelay = 0.25f;

		//Place Items
		for (var i = 0; i < numItems; i++) {
			accumalationAngleForSpicy += itemAngleRadiusSubtended [i];
			float entryAngle = accumalationAngleForSpicy * Mathf.Deg2Rad;
			Vector3 itemPos = new Vector3 (Mathf.Cos (entryAngle) * distToHammer,  tableHeight,- Mathf.Sin(entryAngle) * distToHammer );
			float delay = spawnedItemDelayAdditionalTime * i + iHHOWaveDelay;
            var itemObj = spawner.SpawnItem(itemNames[i], table.transform, itemPos, delay);

            itemObj.transform.localScale = Vector3.zero;

            LeanTween.scale(itemObj, Vector3.one, iHHOWaveDelay)
                .setDelay(spawnedItemDelayAdditionalTime * i)
                .setEase(LeanTweenType.easeOutBack)
                .setOnStart(() => {
                    MasterAudio.PlaySound3DAtTransformAndForget("rubbergrow", itemObj.transform);
                    MasterAudio.PlaySound3DAtTransformAndForget("AppearHammer", itemObj.transform);
                });

			RegisterItemSpawnedToChefController (accumalationAngleForSpicy, itemNames [i]);

			//Add specified space
			accumalationAngleForSpicy += itemAngleRadiusSubtended [i] + distanceBetweenItems [i] + spicyDistanceBetweenItems [i];
		}
		if (numItems > 0) {
			accumalationAngleForSpicy -= spicyDistanceBetweenItems [numItems -1 ];
		}

		// need to move the table so that the towards center angle is exactly at the the angle towards the direction of the player
		// that way there are no off-balled items by default. We also want to move it a bit left or right, to make it look natural
		// Without these, the items could either sit at the edges of the table, or be all clumped on one side of the table - both looks unnatural.
		float centerRotationNeeded = -(90f + accumalationAngleForSpicy / 2f);
		float maxTableDeviationAngle = ( maxAngleOfEntryInTable - accumalationAngleForSpicy ) / 2;
		float additionalTableDeviationAngle = Random.Range(-maxTableDeviationAngle, maxTableDeviationAngle);
		table.transform.Rotate(0, centerRotationNeeded + additionalTableDeviationAngle, 0);

		this.currentWaveHolder = table;

		HammerSignals.OnNewTableSpawned.Dispatch (numItems);
    }

	private string GetRandomObjectNameFromList(GameObject[] list)
	{
		var item = list[Random.Range(0, list.Length)];
		return EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.DataFromGameObject (item).itemName;
	}

    public void SpawnBonusObject(HammerHitObject fromItem)
    {
        if(currentWaveConfig.rewardItems.Length == 0)
        {
            Debug.LogError(string.Format("Cannot spawn bonus objects for wave {0}, no reward items specified", currentWave));
            return;
        }

        var i = Random.Range(0, currentWaveConfig.rewardItems.Length);
        var fullName = currentWaveConfig.rewardItems[i].name;
        var itemName = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.DataFromFullName(fullName).itemName;
        var bonusItem = spawner.SpawnItem(itemName, currentWaveHolder.transform, fromItem.transform.position, EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.spawnedItemsHittableDelay);

        bonusItem.transform.localScale = Vector3.zero;
        LeanTween.scale(bonusItem, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce);
    }

	private void RegisterItemSpawnedToChefController(float angle, string itemName)
	{
		if (itemName == "platejello" || itemName == "time") {
			//Tray Points 1-4 (id based on the angles)
			int id = -1;
			if (InRange (angle, 0f, 24f)) {
				id = 1;
			} else if (InRange (angle, 30f, 35f)) {
				id = 2;
			} else if (InRange (angle, 55f, 62f)) {
				id = 3;
			} else if (InRange (angle, 75f, 82f)) {
				id = 4;
			}

			if(id == -1){
				return;
			}

			DebugText.Print ("==POINT AT " + id + " (" + angle + ") " + itemName);
			EvbeDex.SingletonBehavior<ChefController>.Instance.ItemSpawnedAt(itemName, id);


		}
	}

	private bool InRange(float val, float min, float max)
	{
		return val >= (min) && val <= (max);
	}
}
