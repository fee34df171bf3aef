// Shared test setup: the engine stand-in is static, so tests run one at a time, each from a
// fresh engine and its own PlayerPrefs file.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        PlayerPrefs.path = prefsPath;
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(prefsPath);
    }
}
