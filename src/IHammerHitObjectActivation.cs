/// <summary>
/// A behaviour on a hammer hit object's stage that runs when that stage is shown.
/// </summary>
public interface IHammerHitObjectActivation
{
	void OnShow();
}
