using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using MarchingBytes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's scenes as a player: each launch starts as a new process would, with the
/// engine's and the game's static state fresh and the saved data in the test's own folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static Dictionary<FieldInfo, object> initial;

    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(output);
    }

    /// <summary>Starts as a new process with the test's saved data; saved is run on that data first.</summary>
    protected void Start(bool tutorialDone, Action saved)
    {
        FreshStatics();
        UnityEngine.Random.InitState(7);
        Application.persistentDataPath = dataPath;
        if (tutorialDone)
            PlayerPrefs.SetInt("tutorialSave", 1);
        saved?.Invoke();
        Program.Launch();
    }

    /// <summary>Launches and runs until the main menu shows.</summary>
    protected string Launch(bool tutorialDone = true, Action saved = null)
    {
        int start = output.GetStringBuilder().Length;
        Start(tutorialDone, saved);
        Ready();
        return Since(start);
    }

    /// <summary>Runs a started launch until the main menu shows and the game's Firebase check, done on another thread, is over.</summary>
    protected void Ready()
    {
        Run("wait 1");
        FieldInfo firebaseReady = typeof(FirebaseController).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic);
        SpinWait.SpinUntil(() => (bool)firebaseReady.GetValue(null), 5000);
    }

    /// <summary>Runs host commands and returns what they printed; no exception may be logged.</summary>
    protected string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
            Program.Execute(command);
        return Since(start);
    }

    /// <summary>Puts a rock on the boat and runs until it has crashed.</summary>
    protected string Crash()
    {
        Place("RockSmall", Boat.position + new Vector3(0f, 0.3f, 0f));
        return Run("wait 0.2");
    }

    protected Transform Boat { get { return EngineHost.FindAll<HeroBehaviour>()[0].transform; } }

    /// <summary>Switches the boat's collider off, so a long run meets no hazard.</summary>
    protected void Untouchable()
    {
        Boat.GetComponent<BoxCollider2D>().enabled = false;
    }

    protected static GameObject Place(string pool, Vector3 position)
    {
        return EasyObjectPool.instance.GetObjectFromPool(pool, position, Quaternion.identity);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return EngineHost.FindAll<T>().FirstOrDefault(c => c.name == name);
    }

    /// <summary>Everything printed so far.</summary>
    protected string Printed { get { return output.ToString(); } }

    private string Since(int start)
    {
        string text = output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
        Assert.DoesNotContain("Exception", text);
        return text;
    }

    /// <summary>
    /// Gives every static field of the engine, the game and the host a copy of the value it had
    /// before the first launch, as a new process would.
    /// </summary>
    private static void FreshStatics()
    {
        const BindingFlags STATICS = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        List<FieldInfo> fields = new[] { typeof(GameController).Assembly, typeof(EngineHost).Assembly, typeof(Program).Assembly }
            .SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(STATICS)).Where(f => !f.IsLiteral && !f.IsInitOnly).ToList();
        if (initial == null)
            initial = fields.ToDictionary(f => f, f => Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        foreach (FieldInfo field in fields)
            field.SetValue(null, Copy(initial[field], new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
    }

    private static object Copy(object value, Dictionary<object, object> copies)
    {
        if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            return value;
        if (copies.TryGetValue(value, out object done))
            return done;
        if (value is Array array)
        {
            Array arrayCopy = (Array)array.Clone();
            copies[value] = arrayCopy;
            for (int i = 0; i < array.Length; i++)
                arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
            return arrayCopy;
        }
        object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
        copies[value] = copy;
        for (Type type = value.GetType(); type != null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(copy, Copy(field.GetValue(value), copies));
        }
        return copy;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
    }
}
