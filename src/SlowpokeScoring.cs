/// <summary>
/// Points per hit item (issue "Slowpoke wand minigame" completes it).
/// </summary>
public static class SlowpokeScoring
{
	public static int GetScore(SlowpokeItem.Type type)
	{
		return 0;
	}
}
