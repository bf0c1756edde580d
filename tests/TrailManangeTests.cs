/*
 * Checks the component that builds a ribbon mesh behind a moving object. Trail configures the
 * component through its serialized fields before the object first becomes active. Move pushes each
 * given trail 0.5 units along X before every 1/16 s frame, and MeshOf reads the mesh the component
 * writes into its MeshFilter. The tests then measure that mesh's vertices and colours, or check
 * that it is empty, and read the component's enabled flag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrailManangeTests : EngineTest
{
    /// <summary>
    /// At 0.5 units a frame, trails move 8 units each second.
    /// </summary>
    const float Step = 0.0625f;

    // Built inactive and filled as a scene fills its serialized fields, then activated.
    static TrailManange Trail(params (string field, object value)[] fields)
    {
        GameObject go = new GameObject("blade");
        // Unity runs Awake and OnEnable only on activation, so every field is in place before
        // either runs.
        go.SetActive(false);
        TrailManange trail = go.AddComponent<TrailManange>();
        Host.Set(trail, "m_material", Mat("trail"));
        // Defaults every test shares; entries in fields are set afterwards and so override them.
        Host.Set(trail, "m_vertexDesiredTime", 1f);
        Host.Set(trail, "m_continueTime", 100f);
        foreach ((string field, object value) in fields) Host.Set(trail, field, value);
        go.SetActive(true);
        return trail;
    }

    // Moves every trail half a unit along X before each frame.
    static void Move(int frames, params TrailManange[] trails)
    {
        for (int i = 0; i < frames; i++)
        {
            foreach (TrailManange trail in trails) trail.transform.position += V(0.5f, 0, 0);
            Host.Run(1, Step);
        }
    }

    static Mesh MeshOf(TrailManange trail) => trail.GetComponent<MeshFilter>().sharedMesh;

    [Fact]
    public void StartTrail_BuildsARibbonBehindTheObject_InItsLocalSpace()
    {
        Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
        TrailManange trail = Trail(("m_quality", TrailManange.eQuality.simple), ("m_startWidth", 1f), ("m_endWidth", 0.5f),
            ("m_startColor", red), ("m_endColor", blue));

        trail.StartTrail();
        Move(40, trail);

        Mesh mesh = MeshOf(trail);
        int last = mesh.vertices.Length - 1;
        // Vertices are local to the moving object, so the head pair sits at its origin and reaches
        // up by the start width of 1.
        Near(V(0, 0, 0), mesh.vertices[0]);
        Near(V(0, 1, 0), mesh.vertices[1]);
        Assert.Equal(0.5f, mesh.vertices[last].y - mesh.vertices[last - 1].y, 3);
        // The tail lies about 8 units behind: one second of vertex life at 8 units a second.
        Assert.InRange(-mesh.vertices[last].x, 7.5f, 8.5f);
        Assert.Equal(red, mesh.colors[0]);
        Assert.Equal(blue, mesh.colors[last]);
    }

    [Fact]
    public void TheQualities_SetVerticesPerSection_AndSectionsBetweenFrames()
    {
        TrailManange[] trails = Enumerable.Range(0, 4)
            .Select(q => Trail(("m_quality", (TrailManange.eQuality)q), ("m_startWidth", 1f))).ToArray();
        foreach (TrailManange trail in trails) trail.StartTrail();

        Move(20, trails);

        int[] vertices = trails.Select(t => MeshOf(t).vertices.Length).ToArray();
        int simple = vertices[0], highRow = vertices[1], highColumn = vertices[2], highest = vertices[3];
        // The pairwise doubling shows the row qualities double the vertices per section, while
        // high column adds sections between frames.
        Assert.Equal(2 * simple, highRow);
        Assert.Equal(2 * highColumn, highest);
        Assert.True(highColumn > simple);
    }

    [Fact]
    public void DelayTime_PostponesTheRecording()
    {
        TrailManange trail = Trail(("m_delayTime", 0.5f));

        trail.StartTrail();
        // Eight frames reach the 0.5 s delay without recording; two more produce vertices.
        Move(8, trail);
        Assert.Empty(MeshOf(trail).vertices);
        Move(2, trail);
        Assert.NotEmpty(MeshOf(trail).vertices);
    }

    [Fact]
    public void AfterContinueTimeOrFadeOut_TheTrailShrinksAway_ThenTurnsOffOrStaysCleared()
    {
        TrailManange ends = Trail(("m_continueTime", 0.5f));
        TrailManange stays = Trail(("m_continueTime", 0.5f), ("m_endToDisable", false));
        TrailManange faded = Trail();
        foreach (TrailManange trail in new[] { ends, stays, faded }) trail.StartTrail();

        // Sixteen frames outlast the 0.5 s continue time of two trails, while the third, with 100
        // s, keeps recording until FadeOut.
        Move(16, ends, stays, faded);
        Assert.NotEmpty(MeshOf(faded).vertices);
        faded.FadeOut();
        // Three more seconds let every vertex age past its one-second life, so all meshes end
        // empty and only the trail with m_endToDisable false stays enabled.
        Move(48, ends, stays, faded);

        Assert.False(ends.enabled);
        Assert.True(stays.enabled);
        Assert.False(faded.enabled);
        Assert.All(new[] { ends, stays, faded }, t => Assert.Empty(MeshOf(t).vertices));
    }

    [Fact]
    public void AStartOption_StartsTheTrailAtStartAndOnEachEnable_AndDisablingClearsIt()
    {
        TrailManange trail = Trail(("m_startOption", TrailManange.eStartOption.StartUpdate));

        // With no StartTrail call, the start option alone begins the recording.
        Move(8, trail);
        Assert.NotEmpty(MeshOf(trail).vertices);
        trail.enabled = false;
        Assert.Empty(MeshOf(trail).vertices);
        trail.enabled = true;
        Move(8, trail);
        Assert.NotEmpty(MeshOf(trail).vertices);
    }

    [Fact]
    public void WithoutAMaterial_LogsAndDisablesItself()
    {
        TrailManange trail = new GameObject("bare").AddComponent<TrailManange>();

        string log = Errors(() => Host.Run(1, Step));

        Assert.Contains("TrailPart material is null", log);
        Assert.False(trail.enabled);
    }
}
