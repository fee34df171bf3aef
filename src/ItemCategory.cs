/// <summary>
/// The kind of an inventory item. The numbers are part of the saved equipment keys
/// ("Universe_Equipment&lt;number&gt;"): do not change them.
/// </summary>
public enum ItemCategory
{
	None = 0,
	Currency = 1,
	Consumable = 2,
	Unlockable = 3,
	TinderTownHose = 4,
	PidgeyCar = 5,
	SlowpokeWand = 6,
	GolfatchuClub = 7,
	BasketBall = 8,
	Hammer = 9,
	HeadCustomizationItems = 10,
}
