/// <summary>
/// Signal ids of the "remove" events of screens that go away on their own.
/// </summary>
public static class RemoveEventId
{
	public const ushort GOLF_COURSE_SCORE_SCREEN = 6017;
}
