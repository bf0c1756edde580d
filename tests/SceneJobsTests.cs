/*
 * Drives scene components through Host frames of 0.25 s and checks their effects: AnimationDelay
 * and HideMyself hide and show objects on timers, FixingBP_Buff and LookCamera adjust transforms,
 * CombineChildren merges child meshes by material, the progress and line bars place a particle
 * from a percent, and UIEffectRendererQueueManage sets render queues. Small builders make a quad
 * mesh, a child carrying a mesh and materials, and an inactive bar whose fields can be set before
 * it wakes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneJobsTests : EngineTest
{
    [Fact]
    public void AnimationDelay_HidesChildrenUntilTheDelayThenPlaysEveryAnimation()
    {
        GameObject root = new GameObject("root");
        Animation near = Child("near", root).AddComponent<Animation>();
        // deep sits under a holder and is checked through activeInHierarchy, so hiding any
        // ancestor satisfies the test.
        Animation deep = Child("deep", Child("holder", root)).AddComponent<Animation>();
        AnimationDelay delay = root.AddComponent<AnimationDelay>();
        delay.DelayTime = 1;

        Host.Run(4, 0.25f);
        Assert.False(near.gameObject.activeInHierarchy || deep.gameObject.activeInHierarchy);
        Assert.False(near.isPlaying || deep.isPlaying);
        // The 1 s delay still holds after four 0.25 s frames and runs out on the fifth.
        Host.Run(1, 0.25f);
        Assert.True(near.gameObject.activeInHierarchy && deep.gameObject.activeInHierarchy);
        Assert.True(near.isPlaying && deep.isPlaying);

        // ResetTime hides the children at once; they return on the fourth frame after it, not the
        // fifth.
        delay.ResetTime();
        Assert.False(near.gameObject.activeSelf);
        Host.Run(3, 0.25f);
        Assert.False(near.gameObject.activeSelf);
        Host.Run(1, 0.25f);
        Assert.True(near.gameObject.activeSelf && deep.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AnimationDelay_StoppedBeforeStart_HidesAndPlaysNothing()
    {
        GameObject root = new GameObject("root");
        Animation clip = Child("clip", root).AddComponent<Animation>();
        AnimationDelay delay = root.AddComponent<AnimationDelay>();
        // Set before the first frame, so the children are never hidden and nothing starts.
        delay.StopUpdate = true;

        Host.Run(8, 0.25f);

        Assert.True(clip.gameObject.activeSelf);
        Assert.False(clip.isPlaying);
    }

    [Fact]
    public void HideMyself_HidesItselfOrOnlyItsChildren_Once()
    {
        GameObject me = new GameObject("me");
        me.AddComponent<HideMyself>().DelayTime = 0.5f;
        GameObject parent = new GameObject("parent");
        GameObject child = Child("child", parent);
        HideMyself children = parent.AddComponent<HideMyself>();
        children.DelayTime = 0.5f;
        children._state = eHideMySelfState.OnlyChildren;

        // 0.5 s runs out on the third frame; OnlyChildren hides the child while the parent stays
        // active.
        Host.Run(2, 0.25f);
        Assert.True(me.activeSelf && child.activeSelf);
        Host.Run(1, 0.25f);
        Assert.False(me.activeSelf);
        Assert.True(parent.activeSelf);
        Assert.False(child.activeSelf);

        // Reactivated by hand, the child stays on, so the hiding happens only once.
        child.SetActive(true);
        Host.Run(4, 0.25f);
        Assert.True(child.activeSelf);
    }

    [Fact]
    public void FixingBP_Buff_ZeroesLocalXAndZAfterEachFrame()
    {
        GameObject rig = new GameObject("rig");
        Transform buff = Child("BP_Buff", Child("spine", rig)).transform;
        rig.AddComponent<FixingBP_Buff>();

        // BP_Buff is found two levels down, under spine; y is kept while x and z are zeroed after
        // each frame.
        buff.localPosition = V(1, 2, 3);
        Host.Run(1, 0.25f);
        Assert.Equal(V(0, 2, 0), buff.localPosition);
        buff.localPosition = V(4, 5, 6);
        Host.Run(1, 0.25f);
        Assert.Equal(V(0, 5, 0), buff.localPosition);
    }

    [Fact]
    public void LookCamera_FacesTheMainCamera_LevelWhenParallel()
    {
        // This object carries no Camera component, just the name Main Camera.
        new GameObject("Main Camera").transform.position = V(0, 10, 10);
        LookCamera level = new GameObject("level").AddComponent<LookCamera>();
        LookCamera tilted = new GameObject("tilted").AddComponent<LookCamera>();
        tilted.m_parallel = false;

        Host.Run(1, 0.25f);

        // From the origin the camera lies 10 up and 10 along Z: the level one drops the height,
        // the tilted one keeps it.
        Near(V(0, 0, 1), level.transform.rotation * Forward);
        Near(V(0, 1, 1).normalized, tilted.transform.rotation * Forward);
    }

    static Mesh Quad()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { V(0, 0, 0), V(1, 0, 0), V(0, 1, 0), V(1, 1, 0) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        return mesh;
    }

    static GameObject MeshChild(string name, GameObject parent, Vector3 at, Mesh mesh, params Material[] materials)
    {
        GameObject go = Child(name, parent);
        go.transform.localPosition = at;
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterials = materials;
        return go;
    }

    /// <summary>
    /// Single throws unless exactly one child named Combined mesh renders the given material, so
    /// this also checks that there is one per material.
    /// </summary>
    static Mesh MeshOf(GameObject root, Material material) => Enumerable.Range(0, root.transform.childCount)
        .Select(root.transform.GetChild)
        .Single(t => t.name == "Combined mesh" && t.GetComponent<Renderer>().material == material)
        .GetComponent<MeshFilter>().sharedMesh;

    [Fact]
    public void CombineChildren_OneMaterial_MergesOntoItsOwnFilterAndRemovesTheSources()
    {
        GameObject root = new GameObject("root");
        // The merged vertices come out in root's local space, so this offset and turn must not
        // show in them.
        root.transform.position = V(10, 0, 0);
        root.transform.rotation = Quaternion.Euler(V(0, 90, 0));
        Material material = Mat("stone");
        GameObject a = MeshChild("a", root, V(0, 0, 0), Quad(), material);
        GameObject b = MeshChild("b", root, V(0, 0, 5), Quad(), material);
        GameObject off = MeshChild("off", root, V(0, 0, 9), Quad(), material);
        off.GetComponent<Renderer>().enabled = false;
        root.AddComponent<CombineChildren>();

        Host.Run(1, 0.25f);

        Mesh merged = root.GetComponent<MeshFilter>().sharedMesh;
        // off's renderer is disabled, so only a and b are merged: 2 quads × 4 = 8 vertices. Vertex
        // 7 is b's corner (1,1,0), which b's turn maps to (0,1,1) and b's local offset moves to
        // (0,1,6).
        Assert.Equal(8, merged.vertices.Length);
        // b keeps its world rotation when parented, so it sits turned by -90 degrees in root space.
        Near(V(0, 1, 6), merged.vertices[7]);
        // b's indices are a's pattern shifted by a's 4 vertices.
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5 }, merged.triangles);
        Assert.Same(material, root.GetComponent<Renderer>().material);
        // The merged sources are destroyed, while the skipped off stays as the only child; with
        // one material no Combined mesh child is made.
        Assert.True(a == null && b == null);
        Assert.Same(off.transform, root.transform.GetChild(0));
        Assert.Equal(1, root.transform.childCount);
    }

    [Fact]
    public void CombineChildren_TwoMaterials_OneCombinedChildEach_ThatClearRemoves()
    {
        GameObject root = new GameObject("root");
        Material red = Mat("red"), blue = Mat("blue");
        MeshChild("a", root, V(1, 0, 0), Quad(), red);
        MeshChild("b", root, V(0, 0, 2), Quad(), blue);
        GameObject other = Child("other", root);
        CombineChildren combine = root.AddComponent<CombineChildren>();

        Host.Run(1, 0.25f);

        // other, which has no mesh, stays; a and b go, and one Combined mesh child per material
        // comes in, 3 in all.
        Assert.Equal(3, root.transform.childCount);
        // With root untouched, each merged mesh's first vertex is its quad's corner (0,0,0) moved
        // to that child's local position.
        Near(V(1, 0, 0), MeshOf(root, red).vertices[0]);
        Near(V(0, 0, 2), MeshOf(root, blue).vertices[0]);
        // Clear removes the Combined mesh children without waiting for a frame, leaving only
        // other.
        combine.Clear();
        Assert.Equal(1, root.transform.childCount);
        Assert.Same(other.transform, root.transform.GetChild(0));
    }

    [Fact]
    public void CombineChildren_OnAnObjectWithItsOwnMesh_KeepsTheObjectAndMergesItsMeshToo()
    {
        Material red = Mat("red"), blue = Mat("blue");
        // one carries a red quad itself and has a red child; two carries a red quad and has a blue
        // child.
        GameObject one = MeshChild("one", new GameObject("scene"), V(0, 0, 0), Quad(), red);
        MeshChild("a", one, V(0, 0, 5), Quad(), red);
        one.AddComponent<CombineChildren>();
        GameObject two = MeshChild("two", new GameObject("scene"), V(0, 0, 0), Quad(), red);
        MeshChild("b", two, V(0, 0, 5), Quad(), blue);
        two.AddComponent<CombineChildren>();

        Host.Run(1, 0.25f);

        // Uses Unity's bool conversion of an Object: both objects must survive the merge.
        Assert.True(one && two);
        // With one material, the own quad and the child's quad are merged onto one's filter: 8
        // vertices.
        Assert.Equal(8, one.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.True(one.GetComponent<Renderer>().enabled);
        // With several materials the merged children draw this object's mesh, so its own renderer is off.
        Assert.Equal(4, MeshOf(two, red).vertices.Length);
        Assert.False(two.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void CombineChildren_MoreMaterialsThanSubmeshes_ReuseTheLastSubmesh()
    {
        GameObject root = new GameObject("root");
        Mesh mesh = Quad();
        // Two submeshes, one triangle each, drawn with three materials.
        mesh.subMeshCount = 2;
        mesh.SetTriangles(new[] { 0, 2, 1 }, 0);
        mesh.SetTriangles(new[] { 2, 3, 1 }, 1);
        Material first = Mat("first"), second = Mat("second"), third = Mat("third");
        MeshChild("a", root, V(0, 0, 0), mesh, first, second, third);
        root.AddComponent<CombineChildren>();

        Host.Run(1, 0.25f);

        Assert.Equal(new[] { 0, 2, 1 }, MeshOf(root, first).triangles);
        Assert.Equal(new[] { 2, 3, 1 }, MeshOf(root, second).triangles);
        Assert.Equal(new[] { 2, 3, 1 }, MeshOf(root, third).triangles);
    }

    // The bar is built inactive, so its fields are set before Awake looks the particle up.
    static T Bar<T>(GameObject bar) where T : UIBaseProgress
    {
        bar.SetActive(false);
        bar.AddComponent<MeshRenderer>().sharedMaterials = new[] { Mat("bar") };
        return bar.AddComponent<T>();
    }

    [Fact]
    public void UIEffectProgressBar_ClampsThePercentAndTurnsTheParticleAboutUp()
    {
        GameObject go = new GameObject("bar");
        go.transform.rotation = Quaternion.Euler(V(0, 0, 90));
        Transform particle = Child("spark", go).transform;
        UIEffectProgressBar bar = Bar<UIEffectProgressBar>(go);
        bar.m_particleObjectName = "spark";
        go.SetActive(true);

        // -1 is clamped to 0 and 1.5 to 1, in both the stored percent and the material's _Percent.
        bar.SetPercent(-1);
        Assert.Equal(0, bar.GetMaterial().GetFloat("_Percent"));
        bar.SetPercent(1.5f);
        Assert.Equal(1, bar.GetPercent());
        Assert.Equal(1, bar.GetMaterial().GetFloat("_Percent"));
        Assert.Same(go.GetComponent<Renderer>().material, bar.GetMaterial());
        // The bar's 90-degree Z turn makes its own up world -X, and turning forward 90 degrees
        // about that axis gives world up, which 0.25 must produce.
        bar.SetPercent(0.25f);
        Near(V(0, 1, 0), particle.rotation * Forward);
    }

    [Fact]
    public void UIEffectLineBar_PutsTheParticleAlongXAndUpTheCurveInY()
    {
        GameObject go = new GameObject("line");
        UIEffectLineBar line = Bar<UIEffectLineBar>(go);
        line.m_transformParticle = Child("spark", go).transform;
        (line.m_transformStart = new GameObject("start").transform).position = V(-2, 0, 0);
        (line.m_transformEnd = new GameObject("end").transform).position = V(2, 0, 0);
        (line.m_transformDown = new GameObject("down").transform).position = V(0, 1, 0);
        (line.m_transformUp = new GameObject("up").transform).position = V(0, 5, 0);
        line.m_animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        go.SetActive(true);

        line.SetPercent(0.25f);

        // x is a quarter of the way from -2 to 2, so -1; y runs from down's 1 to up's 5 by the
        // curve's value at 0.25, so 1 + 4 × curve.
        Near(V(-1, 1 + 4 * line.m_animationCurve.Evaluate(0.25f), 0), line.m_transformParticle.position);
        Assert.Equal(0.25f, line.GetMaterial().GetFloat("_Percent"));
    }

    [Fact]
    public void UIEffectRendererQueueManage_SetsTheQueueOnEveryMaterialBeneath()
    {
        GameObject root = new GameObject("root");
        Renderer own = root.AddComponent<MeshRenderer>();
        own.sharedMaterials = new[] { Mat("a"), Mat("b") };
        GameObject hidden = Child("hidden", root);
        Renderer inner = hidden.AddComponent<MeshRenderer>();
        inner.sharedMaterials = new[] { Mat("c") };
        hidden.SetActive(false);
        UIEffectRendererQueueManage queue = root.AddComponent<UIEffectRendererQueueManage>();
        UIEffectRendererQueueManage lone = new GameObject("lone").AddComponent<UIEffectRendererQueueManage>();

        // At start the default queue of 3000 reaches every material, the inactive child's too;
        // later settings apply at once.
        Host.Run(1, 0.25f);
        Assert.All(own.materials.Concat(inner.materials), m => Assert.Equal(3000, m.renderQueue));
        queue.RendererQueue = 3100;
        Assert.All(own.materials.Concat(inner.materials), m => Assert.Equal(3100, m.renderQueue));
        // Returns true here and switches off both renderers, the inactive child's included; the
        // lone one, having no renderer, disables itself and returns false.
        Assert.True(queue.SetRendererVisable(false));
        Assert.False(own.enabled || inner.enabled);

        Assert.False(lone.enabled);
        Assert.False(lone.SetRendererVisable(true));
    }

    [Fact]
    public void UIEffectRendererQueueManage_QueueSetBeforeStart_IsAppliedAtStart()
    {
        GameObject root = new GameObject("root");
        Renderer own = root.AddComponent<MeshRenderer>();
        own.sharedMaterials = new[] { Mat("a") };
        UIEffectRendererQueueManage queue = root.AddComponent<UIEffectRendererQueueManage>();
        // Set before the first frame; Start must apply 3100 rather than replace it with the
        // default 3000.
        queue.RendererQueue = 3100;

        Host.Run(1, 0.25f);

        Assert.True(queue.enabled);
        Assert.Equal(3100, own.materials[0].renderQueue);
    }
}
