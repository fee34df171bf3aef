// The spectator relay's start (issue "Spectator relay"): not written yet.
public static class Relay
{
    public static int Run(string[] args)
    {
        return 2;
    }
}
