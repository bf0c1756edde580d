/*
 * Exercises MapWayPoint_line on routes of waypoints named A, B, C, D: SetCurr takes two names
 * split by $ and draws a solid ribbon on the route's MeshFilter up to the first and cloned dashes
 * from there to the second. Counts come from the ribbon's vertices and, by reflection, the private
 * dash list; hiding, the timed dash animation and its single message follow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MapWayPointLineTests : EngineTest
{
    // Waypoints named A, B, C, ... at the given places, and a dash prefab with a renderer.
    static MapWayPoint_line Route(params Vector3[] points)
    {
        GameObject go = new GameObject("route");
        go.AddComponent<MeshFilter>();
        MapWayPoint_line route = go.AddComponent<MapWayPoint_line>();
        route.WayPoint = points.Select((p, i) =>
        {
            Transform waypoint = new GameObject(((char)('A' + i)).ToString()).transform;
            waypoint.position = p;
            return waypoint;
        }).ToArray();
        route.cubeClone = new GameObject("dash");
        route.cubeClone.AddComponent<MeshRenderer>().sharedMaterials = new[] { Mat("dash") };
        return route;
    }

    static MapWayPoint_line Straight() => Route(V(0, 0, 0), V(10, 0, 0), V(20, 0, 0), V(30, 0, 0));

    /// <summary>
    /// Reflection on the private cubeList, so renaming or retyping that field fails only when the
    /// tests run.
    /// </summary>
    static List<GameObject> Dashes(MapWayPoint_line route) =>
        (List<GameObject>)typeof(MapWayPoint_line).GetField("cubeList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(route);

    static Mesh MeshOf(MapWayPoint_line route) => route.GetComponent<MeshFilter>().sharedMesh;

    [Fact]
    public void SetCurr_DrawsTheSolidRibbonAndTheDashes_AndAgainReplacesThem()
    {
        MapWayPoint_line route = Straight();

        route.SetCurr("B$D");

        Mesh mesh = MeshOf(route);
        Assert.Equal("MapWayPoint", mesh.name);
        // B$D over waypoints 10 apart: 13 vertex pairs, each one unit across, make 12 quads from A
        // to B, hence 24 triangles.
        Assert.Equal(26, mesh.vertices.Length);
        for (int i = 0; i < 26; i += 2)
        {
            Assert.InRange(mesh.vertices[i].x, 0, 10);
            Assert.Equal(1, (mesh.vertices[i] - mesh.vertices[i + 1]).magnitude, 3);
        }
        Assert.All(mesh.colors, c => Assert.Equal(Color.white, c));
        Assert.Equal(24 * 3, mesh.triangles.Length);
        Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 2, 3, 4 }, mesh.triangles.Take(9));

        List<GameObject> dashes = Dashes(route);
        // 14 dashes for the 20 units from B to D; C$D below gives 7 for 10.
        Assert.Equal(14, dashes.Count);
        Assert.All(dashes, d => Assert.InRange(d.transform.position.x, 10, 30));
        GameObject first = dashes[0];
        Assert.NotSame(route.cubeClone, first);
        Assert.Equal(V(1.5f, 1.5f, 1), first.transform.localScale);
        Near(V(0, 1, 0), first.transform.rotation * Forward);
        Near(V(-1, 0, 0), first.transform.up);
        Assert.Equal(Color.white, first.GetComponent<MeshRenderer>().material.GetColor("_Color"));

        route.SetCurr("C$D");
        // A frame passes so the dashes removed by the second call compare equal to null; the same
        // Mesh is refilled.
        Host.Run(1, 0.25f);

        Assert.True(first == null);
        Assert.Same(mesh, MeshOf(route));
        Assert.Equal(52, mesh.vertices.Length);
        Assert.Equal(7, Dashes(route).Count);
    }

    [Theory]
    [InlineData("X$D", 80, 0)]
    [InlineData("0$D", 0, 20)]
    [InlineData("B$0", 26, 0)]
    public void SetCurr_NameRules(string path, int vertices, int dashes)
    {
        // X names no waypoint and gives the whole 80-vertex ribbon; 0 gives no ribbon before $ or
        // no dashes after it; the counts must survive a later "$C".
        MapWayPoint_line route = Straight();

        route.SetCurr(path);
        route.SetCurr("$C");

        Assert.Equal(vertices, MeshOf(route).vertices.Length);
        Assert.Equal(dashes, Dashes(route).Count);
    }

    [Fact]
    public void ALoopRoute_LeavesTheFirstWaypointTheWayItReachesTheLast()
    {
        MapWayPoint_line route = Route(V(0, 0, 0), V(10, 0, 0), V(10, 0, 10), V(0, 0, 0));
        route.SmoothArg = 100;

        route.SetCurr("X$0");

        Vector3[] v = MeshOf(route).vertices;
        // Pair i's midpoint, counting from 1, lies on the centre line; with SmoothArg 100 pair 400
        // must be back at the origin, and the way in from 399 must match the way out to 1.
        Vector3 Sample(int i) => (v[2 * i - 2] + v[2 * i - 1]) / 2;
        Near(V(0, 0, 0), Sample(400));
        Near((V(0, 0, 0) - Sample(399)).normalized, Sample(1).normalized, 0.1f);
    }

    [Fact]
    public void SetDashedVisible_HidesAndShowsEveryDash()
    {
        MapWayPoint_line route = Straight();
        route.SetCurr("B$D");

        route.SetDashedVisible(false);
        Assert.All(Dashes(route), d => Assert.False(d.activeSelf));
        // The string form works too: "True" shows them again.
        route.SetDashedVisible("True");
        Assert.All(Dashes(route), d => Assert.True(d.activeSelf));
    }

    class Receiver : MonoBehaviour
    {
        public int finished;
        /// <summary>
        /// Private and not called in this file; the route reaches it by name on the object given to
        /// PlayDashedAnimation.
        /// </summary>
        void DashedPlayFinished() => finished++;
    }

    [Fact]
    public void PlayDashedAnimation_ShowsADashEveryFifthFrame_ThenTellsTheReceiverOnce()
    {
        MapWayPoint_line route = Straight();
        route.SetCurr("B$D");
        route.SetDashedVisible(false);
        List<GameObject> dashes = Dashes(route);
        Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();

        route.PlayDashedAnimation(receiver.gameObject);
        // At 0.25 s a frame, a dash shows every fifth frame: the first on frame 5, all 14 by frame
        // 70 (14 × 5), and the receiver hears once by frame 80.
        Host.Run(4, 0.25f);
        Assert.Equal(0, dashes.Count(d => d.activeSelf));
        Host.Run(1, 0.25f);
        Assert.True(dashes[0].activeSelf);
        Assert.Equal(1, dashes.Count(d => d.activeSelf));
        Host.Run(65, 0.25f);
        Assert.True(dashes.All(d => d.activeSelf));
        Assert.Equal(0, receiver.finished);
        Host.Run(10, 0.25f);
        Assert.Equal(1, receiver.finished);

        // A null receiver and one without the method must not fail, and the first receiver must
        // hear nothing more.
        route.PlayDashedAnimation(null);
        Host.Run(80, 0.25f);
        route.PlayDashedAnimation(new GameObject("deaf"));
        Host.Run(80, 0.25f);
        Assert.Equal(1, receiver.finished);
    }
}
