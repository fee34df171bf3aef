/// <summary>
/// Points per hit item. An item and its fragments (2 Fragment1, each bursting into 3 Fragment2)
/// make 350 points, so the scoreboard tiers (12000, 20000, 37000) ask for some 35 to 105 items.
/// </summary>
public static class SlowpokeScoring
{
	public static int GetScore(SlowpokeItem.Type type)
	{
		switch (type)
		{
			case SlowpokeItem.Type.Standard:
				return 100;
			case SlowpokeItem.Type.Fragment1:
				return 50;
			case SlowpokeItem.Type.Fragment2:
				return 25;
			case SlowpokeItem.Type.Fragment3:
				return 10;
			default:
				return 50;
		}
	}
}
