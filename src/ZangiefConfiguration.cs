/// <summary>
/// Single-instance holder of the platform the start-up flow uses to pick a setup scene.
/// </summary>
public class ZangiefConfiguration : EvbeDex.SingleInstanceBehavior<ZangiefConfiguration>
{
    public enum Platform
    {
        AndroidVR,
        GearVR,
    }

    public Platform platform;
}
