/// <summary>
/// When a velocity booster pushes the ball: always, or only while the ball moves down or up.
/// </summary>
public enum GolfatchuVelocityBoosterMode
{
	Always,
	NegativeYVelocityOnly,
	PositiveYVelocityOnly,
}
