using System;

public class InventoryCatalogue {
	public enum ItemID {
		None=-1,
		UniverseCurrencyA=0,                //Do NOT change this value.
		UniverseTicketFrenzy=1,				//Do NOT change this value.

		//BUNDLES
		UniversePidgeyLevelPackA=100,		
		UniverseGolfLevelPackA=101,			
		UniverseHammerGameUnlock=102,		
		UniversePidgeyGolfHammerBundle=103,	

		//CATEGORY HOSE
		TinderTownStandardHose=1000,		//Do NOT change this value.
		TinderTownTrumpetHose=1001,
		TinderTownUnicornHose=1002,
		TinderTownDragonHose=1003,
		TinderTownFruitHose=1004,
		TinderTownExtinguisherHose=1005,
		TindertownAlienHose=1006,
		TinderTownGuitarHose=1007,

		//CATEGORY CAR
		PidgeyCow=2000,						//Do NOT change this value.
		PidgeyPig=2001,
		PidgeyChicken=2002,
		PidgeyDragodile=2003,
		PidgeyFrog=2004,
		PidgeyUnicorn=2005,
		PidgeyLion=2006,
		PidgeyDuck=2007,
		PidgeyAlien=2008,

		//CATEGORY WAND
		SlowpokeStandardWand=4000,			//Do NOT change this value.
		SlowpokeCutifyWand=4001,
		SlowpokeStarWand=4002,
		SlowpokeLavaWand=4003,
		SlowpokeFlowerWand=4004,
		SlowpokeMushroomWand=4005,
		SlowpokeCookieWand=4006,
		SlowpokeSockWand=4007,
		SlowpokeFlyWand=4008,

		//CATEGORY CLUB
		GolfatchuStandard=6000,				//Do NOT change this value.
		GolfatchuCutify=6001,
		GolfatchuMedieval=6002,
		GolfatchuFish=6003,
		GolfatchuGuitar=6004,
		GolfatchuHockey=6005,

		//CATEGORY BALL
		BasketStandard=8000,					//Do NOT change this value.
		BasketHarlem=8001,
		BasketTennis=8002,
		BasketSkull=8003,

		//CATEGORY HAMMER
		HammerStandard=9000,					//Do NOT change this value.
		HammerJewel=9001,
		HammerRubber=9002,

		//CATEGORY HEAD CUSTOMIZATION
		VanityHeadNone=100000,					//Do NOT change this value.
		VanityHeadGlasses1=100001,
		VanityHeadGlasses2=100002,
		VanityHeadGlasses3=100003,
		VanityHeadGlasses4=100004,
		VanityHeadMustache1=100005,
		VanityHeadMustache2=100006,
		VanityHeadMustache3=100007,
		VanityHeadMustache4=100008,
		VanityHeadMustache5=100009,
		VanityHeadMustache6=100010,
		VanityHeadNose1=100011,
		VanityHeadEars1=100012,
		VanityHeadHat1=100013,
		VanityHeadRoyal1=100014,
		VanityHeadSanta1=100015,
	}

	static ItemID[] allIds;
	public static ItemID[] GetAllItemIds(){
		if (allIds == null){
			Array valuesArray = Enum.GetValues(typeof(ItemID));
			int numValues = valuesArray.Length;
			allIds = new ItemID[numValues];
			for(int i = 0; i < numValues; i+=1){
				allIds[i] = (ItemID)valuesArray.GetValue(i);
			}
		}
		return allIds;
	}
}
