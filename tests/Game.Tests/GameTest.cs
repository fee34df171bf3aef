// Shared test setup. The game keeps much of its state in statics (signals, singletons, the boot
// flag), so every test reruns itself in a fresh load context of the game, the stand-ins and this
// assembly, with a fresh engine and its own PlayerPrefs file.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected static string prefsPath;

    /// <summary>
    /// Call first in a test: outside isolation it runs the calling test in a fresh context and
    /// returns true (the caller returns); inside it sets up the engine and returns false.
    /// </summary>
    protected bool Isolate([CallerMemberName] string test = null)
    {
        if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default)
        {
            if (prefsPath == null) prefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".txt");
            PlayerPrefs.path = prefsPath;
            Engine.Reset();
            return false;
        }
        RunFresh(test, null);
        return true;
    }

    /// <summary>Runs a method of this class as the game started again, on the saved PlayerPrefs.</summary>
    protected void Restart(string method)
    {
        PlayerPrefs.Save();
        RunFresh(method, prefsPath);
    }

    void RunFresh(string method, string prefs)
    {
        var context = new Fresh();
        var tests = context.LoadFromAssemblyPath(GetType().Assembly.Location);
        var prefsField = tests.GetType(nameof(GameTest)).GetField(nameof(prefsPath), BindingFlags.NonPublic | BindingFlags.Static);
        prefsField.SetValue(null, prefs);
        try
        {
            var type = tests.GetType(GetType().FullName);
            type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            var path = (string)prefsField.GetValue(null);
            if (prefs == null && path != null) File.Delete(path);
            context.Unload();
        }
    }

    /// <summary>Loads the game, the host, the stand-ins and the tests anew; the rest is shared.</summary>
    class Fresh : AssemblyLoadContext
    {
        public Fresh() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            bool own = name.Name == "Game" || name.Name == "Stubs" || name.Name == "Host" || name.Name == "Game.Tests";
            return own ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>Sets a serialized field (public or private), as the editor would for scene data.</summary>
    protected static T Set<T>(T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    /// <summary>Finds or makes the objects of a "/"-separated path below parent (a new root for null) and adds components to the last.</summary>
    protected static GameObject Make(GameObject parent, string path, params System.Type[] types)
    {
        foreach (var name in path.Split('/'))
        {
            var found = parent == null ? null : parent.transform.Find(name);
            var next = found != null ? found.gameObject : new GameObject(name);
            if (parent != null) next.transform.SetParent(parent.transform, false);
            parent = next;
        }
        foreach (var type in types) parent.AddComponent(type);
        return parent;
    }

    /// <summary>Makes the object at path, at a local position, with a box collider of the given size and the components.</summary>
    protected static GameObject Box(GameObject parent, string path, Vector3 position, Vector3 size, bool trigger, params Type[] types)
    {
        var obj = Make(parent, path, types);
        obj.transform.localPosition = position;
        var box = obj.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return obj;
    }

    /// <summary>The controller pointer with its arm model, laser, reticles and graphics, as a scene holds it.</summary>
    protected static void PointerRig()
    {
        var pointer = new GameObject("ControllerPointer");
        pointer.SetActive(false);
        Make(pointer, "Wrist");
        Make(pointer, "Pointer", typeof(LineRenderer));
        Make(pointer, "Graphics", typeof(ControllerGraphicsHandle));
        Make(pointer, "Reticle/ReticleMeshUI", typeof(MeshRenderer));
        Make(pointer, "Reticle/ReticleMeshGround", typeof(MeshRenderer));
        pointer.AddComponent<ControllerPointer>();
        pointer.AddComponent<GvrArmModel>();
        pointer.SetActive(true);
    }

    /// <summary>A minigame's scoreboard as its scene holds it; made in a scene's builder, it wakes with the scene.</summary>
    protected static GameObject BuildScoreboard()
    {
        var board = new GameObject("Scoreboard", typeof(Animator));
        var scoreboard = board.AddComponent<Scoreboard>();
        Set(scoreboard, "ticketPrefab", Engine.NewPrefab("Ticket"));
        Set(scoreboard, "ticketSpawnEffectPrefab", Engine.NewPrefab("TicketSpawn"));
        scoreboard.particleCounter = Make(board, "Canvas/ParticleCounter");
        Make(board, "Canvas/ContinuePrompt");
        foreach (var count in new[] { "Bonus", "Collected", "Total" })
        {
            Make(board, "Canvas/" + count + "TicketCount", typeof(TicketCount));
            Make(board, "Canvas/" + count + "TicketCount/Text", typeof(Text));
            Make(board, "Canvas/" + count + "TicketCount/Footer", typeof(Text));
        }
        Make(board, "Canvas/DynamicContent", typeof(RectTransform));
        foreach (var row in new[] { "ScoreRow", "TotalRow", "LocalRecordRow" })
        {
            Make(board, "Canvas/DynamicContent/" + row, typeof(RectTransform));
            Make(board, "Canvas/DynamicContent/" + row + "/Heading", typeof(Text));
            Make(board, "Canvas/DynamicContent/" + row + "/Score", typeof(Text), typeof(EvbeDex.LocalizedText));
        }
        Make(board, "Canvas/DynamicContent/ImageListEntry", typeof(RectTransform), typeof(Image));
        Make(board, "Canvas/DynamicContent/Banner", typeof(RectTransform), typeof(Image));
        Make(board, "Canvas/DynamicContent/Banner/BannerText", typeof(Text), typeof(EvbeDex.LocalizedText));
        Set(Make(board, "Canvas/BonusMeter/BonusBar", typeof(RectTransform), typeof(BonusMeter)).GetComponent<BonusMeter>(), "widthForLevel", new[] { 0f, 1f, 2f, 3f });
        for (int group = 1; group <= 3; group++)
        {
            Make(board, "Canvas/BonusMeter/Ticket" + group);
            for (int ticket = 1; ticket <= 2 * group - 1; ticket++) Make(board, "TicketGroup" + group + "/Ticket" + ticket + "/Position/Rotation");
        }
        Make(board, "TicketFrenzy");
        Make(board, "TicketWithParticles", typeof(Animator));
        return board;
    }

    /// <summary>Runs an action with this machine's culture set to another, as on a device set to that locale.</summary>
    protected static void InCulture(string name, Action action)
    {
        var machine = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try
        {
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = machine;
        }
    }

    /// <summary>Presses the controller's click for one frame.</summary>
    protected static void Click()
    {
        GvrControllerInput.SetClickButton(true);
        Engine.Step();
        GvrControllerInput.SetClickButton(false);
        Engine.Step();
    }
}
