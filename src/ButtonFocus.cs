/// <summary>
/// Ids of the onboarding objects (OnboardingDisableObject.ID) that Penny's lines hide.
/// </summary>
public static class ButtonFocus
{
	public const int MAGIC333 = 333;
	public const int HAMSTER = 334;
}
