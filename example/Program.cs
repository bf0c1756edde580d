// The start: does the host's part for the scripts of src/ on the engine's stand-in. It builds one
// small scene with their components, fills their fields as the scene file would, runs frames,
// makes the calls that game code makes and prints one line per component of what it did.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
    const float Step = 0.0625f;

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static void Main()
    {
        Material material = new Material("Shader \"Example/Unlit\" { }");
        Make("Main Camera", null, 0, 0, -10);

        GameObject intro = Make("intro");
        Animation clip = Make("clip", intro).AddComponent<Animation>();
        intro.AddComponent<AnimationDelay>().DelayTime = 1;

        GameObject popup = Make("popup");
        popup.AddComponent<HideMyself>().DelayTime = 1.5f;

        GameObject rig = Make("rig");
        Transform buff = Make("BP_Buff", rig, 1, 2, 3).transform;
        rig.AddComponent<FixingBP_Buff>();

        Transform sign = Make("sign", null, 10, 0, 0).AddComponent<LookCamera>().transform;

        Mesh quad = new Mesh();
        quad.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
        quad.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        GameObject props = Make("props");
        for (int i = 0; i < 3; i++)
        {
            GameObject prop = Make("prop" + i, props, 2 * i, 0, 0);
            prop.AddComponent<MeshFilter>().sharedMesh = quad;
            prop.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        }
        props.AddComponent<CombineChildren>();

        GameObject glow = Make("glow");
        Renderer glowRenderer = glow.AddComponent<MeshRenderer>();
        glow.AddComponent<CreateShaderParticleAdd>().m_depth = 3;

        string[] tileNames = { "red", "green", "blue", "yellow" };
        Color[] tiles = { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1) };
        Texture2D sheet = new Texture2D(2, 2);
        sheet.SetPixels(0, 0, 2, 2, new[] { tiles[2], tiles[3], tiles[0], tiles[1] });
        TextureUVAnimation face = Make("face").AddComponent<TextureUVAnimation>();
        Renderer faceRenderer = face.GetComponent<MeshRenderer>();
        faceRenderer.material = new Material(material);
        face.mTex = sheet;
        face.mTilingsX = face.mTilingsY = 2;
        face.changeInterval = 0.5f;
        face.isDestroyMyself = false;

        GameObject map = Make("map");
        map.AddComponent<MeshFilter>();
        MapWayPoint_line route = map.AddComponent<MapWayPoint_line>();
        route.WayPoint = new[] { Make("A").transform, Make("B", null, 10).transform, Make("C", null, 20, 0, 5).transform, Make("D", null, 30).transform };
        route.cubeClone = Make("dash");
        route.cubeClone.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };

        GameObject blade = Make("blade");
        blade.SetActive(false);
        TrailManange trail = blade.AddComponent<TrailManange>();
        Host.Set(trail, "m_material", material);
        Host.Set(trail, "m_startWidth", 1f);
        Host.Set(trail, "m_vertexDesiredTime", 0.5f);
        Host.Set(trail, "m_continueTime", 1.5f);
        blade.SetActive(true);

        GameObject ring = Make("ring");
        ring.SetActive(false);
        ring.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        UIEffectProgressBar progress = ring.AddComponent<UIEffectProgressBar>();
        Make("spark", ring);
        progress.m_particleObjectName = "spark";
        ring.SetActive(true);

        GameObject line = Make("line");
        line.SetActive(false);
        line.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        UIEffectLineBar lineBar = line.AddComponent<UIEffectLineBar>();
        lineBar.m_transformParticle = Make("dot", line).transform;
        lineBar.m_transformStart = Make("start", line, -4).transform;
        lineBar.m_transformEnd = Make("end", line, 4).transform;
        lineBar.m_transformDown = Make("down", line, 0, 0).transform;
        lineBar.m_transformUp = Make("up", line, 0, 2).transform;
        lineBar.m_animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        line.SetActive(true);

        GameObject panel = Make("panel");
        panel.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(material), new Material(material) };
        UIEffectRendererQueueManage queue = panel.AddComponent<UIEffectRendererQueueManage>();

        Host.Run(1, Step);
        bool hiddenAtStart = !clip.gameObject.activeSelf;
        route.SetCurr("B$D");
        Vector3 firstDash = GameObject.Find("dash(Clone)").transform.position;
        route.SetDashedVisible(false);
        bool dashFound = GameObject.Find("dash(Clone)") != null;
        trail.StartTrail();
        progress.SetPercent(0.25f);
        lineBar.SetPercent(0.5f);
        queue.RendererQueue = 3100;

        List<string> shown = new List<string>();
        int trailVertices = 0;
        for (int frame = 0; frame < 40; frame++)
        {
            blade.transform.position += new Vector3(0.25f, 0, 0);
            Host.Run(1, Step);
            trailVertices = Math.Max(trailVertices, trail.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Texture2D tile = (Texture2D)faceRenderer.material.mainTexture;
            string name = tile == null ? "none" : tileNames[Array.IndexOf(tiles, tile.GetPixels(0, 0, 1, 1)[0])];
            if (shown.Count == 0 || shown[shown.Count - 1] != name) shown.Add(name);
        }

        Mesh merged = props.GetComponent<MeshFilter>().sharedMesh;
        Mesh path = map.GetComponent<MeshFilter>().sharedMesh;
        Console.WriteLine($"AnimationDelay: child hidden at start {hiddenAtStart}, shown after 1 s {clip.gameObject.activeSelf}, animation playing {clip.isPlaying}");
        Console.WriteLine($"HideMyself: popup active after 2.5 s {popup.activeSelf}");
        Console.WriteLine($"FixingBP_Buff: BP_Buff moved from (1.00, 2.00, 3.00) to {buff.localPosition}");
        Console.WriteLine($"LookCamera: sign at (10, 0, 0) faces {sign.rotation * new Vector3(0, 0, 1)}, toward the camera at (0, 0, -10)");
        Console.WriteLine($"CombineChildren: {props.transform.childCount} children left, merged mesh of {merged.vertices.Length} vertices and {merged.triangles.Length / 3} triangles");
        Console.WriteLine($"CreateShaderParticleAdd: material shader {glowRenderer.material.shader.name}");
        Console.WriteLine($"TextureUVAnimation: tiles shown in turn: {string.Join(", ", shown)}");
        Console.WriteLine($"MapWayPoint_line: SetCurr(B$D) drew mesh {path.name} of {path.vertices.Length} vertices, first dash at {firstDash}; a dash visible after SetDashedVisible(false): {dashFound}");
        Console.WriteLine($"TrailManange: ribbon of up to {trailVertices} vertices, faded and off after 2.5 s: {!trail.enabled}");
        Console.WriteLine($"UIEffectProgressBar: SetPercent(0.25) turned the spark to face {progress.m_transformParticle.rotation * new Vector3(0, 0, 1)}");
        Console.WriteLine($"UIEffectLineBar: SetPercent(0.5) put the dot at {lineBar.m_transformParticle.position}");
        Console.WriteLine($"UIEffectRendererQueueManage: RendererQueue 3100 set on materials: {string.Join(", ", Array.ConvertAll(panel.GetComponent<Renderer>().materials, m => m.renderQueue))}");
    }
}
