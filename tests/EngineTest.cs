/*
 * Base for the scene tests: its constructor clears the shared host, and its helpers make vectors,
 * child objects and materials with an empty shader of a given name, compare vectors within a
 * tolerance and capture error output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in holds one scene and one clock, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene afresh.
public abstract class EngineTest
{
    protected static readonly Vector3 Forward = new Vector3(0, 0, 1);

    protected EngineTest() => Host.Reset();

    protected static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    protected static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    protected static Material Mat(string name) => new Material("Shader \"" + name + "\" { }");

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    /// <summary>
    /// The finally block puts the old writer back even when act throws; the exception then
    /// propagates and nothing is returned.
    /// </summary>
    protected static string Errors(Action act)
    {
        TextWriter old = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { act(); }
        finally { Console.SetError(old); }
        return log.ToString();
    }
}
