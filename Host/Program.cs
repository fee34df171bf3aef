// The start: does the engine's part. It opens the boot scene, creates the objects that scene
// would hold, then runs the stand-in's frame loop and prints the log.
using UnityEngine;

public static class Program
{
    const float maxRunSeconds = 30f;

    public static int Main(string[] args)
    {
        Engine.Reset("Startup");
        Engine.StepSeconds(maxRunSeconds);
        Debug.Log("Host: frame loop ended after " + Time.frameCount + " frames");
        return 0;
    }
}
