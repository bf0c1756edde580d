/*
 * Draws a route through the WayPoint transforms as a Catmull-Rom curve. Samples on segments before
 * realLineIndex become a flat ribbon mesh, the solid line. Every dashedArg-th sample on later
 * segments before dashedIndex becomes a clone of cubeClone, the dashes. SetCurr parses two
 * waypoint names, sets both indexes and calls DrawWayPoint, which rebuilds the mesh and replaces
 * all cubes. SetDashedVisible toggles the cubes, and PlayDashedAnimation makes Update switch them
 * on one by one and then notify a receiver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// 点类型的地图寻路
/// </summary>
public class MapWayPoint_line : MonoBehaviour {
    public float Width = 1f;
    public int SmoothArg = 10;
    /// <summary>
    /// 虚线与实线的比例 
    /// dashedArg为虚线间隔 值为2 则一个虚线一个实线 等于3 则是1 ：2 虚实
    /// </summary>
    public int dashedArg = 3;

    /// <summary>
    /// 全路径点
    /// </summary>
    public Transform[] WayPoint;

    /// <summary>
    /// 虚线 Cube类型克隆体
    /// </summary>
    public GameObject cubeClone;

    //实线的实时路径终点的下标
	private int realLineIndex = 0;
    //虚线的实时路径终点的下标
	private int dashedIndex = 0;
    //路径meshfilter组件
	private MeshFilter meshFilter;
    //虚线cube列表 
	private List<GameObject> cubeList = new List<GameObject>();


    private bool m_dashedPlay = false;
    private int m_nDashedIndex = 0;

    /// <summary>
    /// 动画结束之后的接收者
    /// </summary>
    private GameObject m_receiver;
    

	//在场景中绘制路径点
	void DrawWayPoint()
	{
        // Reset on every redraw, so every second sample becomes a dash and the ribbon is one unit
        // wide, whatever the inspector holds.
        dashedArg = 2;
        Width = 1f;
        if (WayPoint.Length <= 0)
            return;
        //绘制一定点后追加尾点，绘制的路径只能到尾点的前一点，遂需要在绘制之后回退一次
        Vector3[] wayPointClone = new Vector3[WayPoint.Length];
		for(int i = 0; i < WayPoint.Length ; i++)
		{
			if(WayPoint[i] != null)
			{
				wayPointClone[i] = WayPoint[i].position;
			}
		}

		wayPointClone = PathControlPointGenerator (wayPointClone);
		
		// Point5表示在两点之间插入5个新点
		int Point = WayPoint.Length * SmoothArg;
		// 获取meshfilter组件
		if(null == meshFilter)
        {
			meshFilter = GetComponent<MeshFilter>();
		}
		if(meshFilter.sharedMesh == null)
		{
			meshFilter.sharedMesh = new Mesh();
			meshFilter.sharedMesh.name = "MapWayPoint";
		}
		// 清除mesh相关数据
		else
		{
			meshFilter.sharedMesh.Clear();
		}
		
		List<stRealLine> lineList = new List<stRealLine>();
		List<stDashed> dashList = new List<stDashed>();
		for(int i = 1 ; i <= Point ; i++)
		{
			// 新点在路径数组中的百分比
			float fPerCent = (float)i / Point;
			// 插入新点
			int iCurrPt = 0;
			// iCurrPt is the curve segment of the sample, where segment k runs from waypoint k to
			// waypoint k+1; with 4 waypoints and SmoothArg 10, sample 20 has t = 0.5 and lies on
			// segment 1.
			Vector3 pos = Interp(wayPointClone, fPerCent,out iCurrPt);
			//下一个新点的百分比
			float fNextPerCent = (float)(i + 1) / Point;
			// 插入下一新点
			int iNextCurrPt = 0;
			// Used only for direction; on the last sample t passes 1, and Interp extrapolates
			// slightly beyond the end.
			Vector3 nextPos = Interp(wayPointClone, fNextPerCent, out iNextCurrPt);
			// Segment indexes never decrease as i grows, so the solid samples always form the
			// unbroken run i = 1..n that the vertex layout relies on.
			if(iCurrPt < realLineIndex)
			{
				// 左上,左下， 右上，右下 点
				Vector3 pos1 = pos-Quaternion.Euler(new Vector3(0,90,0))* (nextPos-pos).normalized * Width/2;
				pos1.y = pos.y;
				Vector3 pos2 = pos+ Quaternion.Euler(new Vector3(0,90,0))* (nextPos-pos).normalized * Width/2;
				pos2.y = pos.y;
                stRealLine real = new stRealLine();
				real.i = i;
				real.Point1 = pos2;
				real.Point2 = pos1;
				if(i % 2 == 0)
				{
					real.uv1 = new Vector2(0f, 0f);
					real.uv2 = new Vector2(0f, 1f);
				}
				else
				{
					real.uv1 = new Vector2(1f, 0f);
					real.uv2 = new Vector2(1f, 1f);
				}
				lineList.Add(real);
			}
            else if (iCurrPt < dashedIndex && i % dashedArg == 0)
            {
                stDashed dash = new stDashed();
                dash.Point1 = pos;
                dash.Point2 = nextPos;
                dashList.Add(dash);
            }
		}

        // 画面数据赋值
        int numbers = lineList.Count;
        if (numbers > 0)
        {
            Vector2[] uvs = new Vector2[numbers * 2];
            Color[] colors = new Color[numbers * 2];
            Vector3[] vertices = new Vector3[numbers * 2];

            for (int i = 0; i < numbers; i++)
            {
                stRealLine real = lineList[i];
                // Sample i fills slots 2i-2 and 2i-1; for example, sample 3 fills slots 4 and 5.
                vertices[real.i * 2 - 2] = real.Point1;
                vertices[real.i * 2 - 1] = real.Point2;
                uvs[real.i * 2 - 2] = real.uv1;
                uvs[real.i * 2 - 1] = real.uv2;
                colors[real.i * 2 - 2] = Color.white;
                colors[real.i * 2 - 1] = Color.white;
            }
            // A strip over n vertex pairs has 2n-2 triangles, and the odd ones are listed in
            // reverse so that all share the same facing; for n = 3 they are (0,1,2), (3,2,1),
            // (2,3,4) and (5,4,3).
            int triangleNum = numbers * 2 - 2;
            int[] triangles = new int[triangleNum * 3];
            for (int i = 0; i < triangleNum; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (i % 2 == 0)
                    {
                        triangles[3 * i + j] = i + j;
                    }
                    else
                    {
                        triangles[3 * i + j] = i + 2 - j;
                    }
                }
            }
            meshFilter.sharedMesh.vertices = vertices;
            meshFilter.sharedMesh.uv = uvs;
            meshFilter.sharedMesh.triangles = triangles;
            meshFilter.sharedMesh.colors = colors;
        }
        

        for (int i = 0, j = cubeList.Count; i < j; ++i)
        {
            Destroy(cubeList[i].GetComponent<MeshRenderer>().material);
            Destroy(cubeList[i]);
        }
        cubeList.Clear();

        if (cubeClone != null)
        {
            for (int i = 0, j = dashList.Count; i < j; ++i)
            {
                stDashed dash = dashList[i];

                GameObject obj = (GameObject)Instantiate(cubeClone);
                obj.transform.position = dash.Point1;
                obj.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                obj.transform.LookAt(dash.Point2);
                obj.transform.Rotate(new Vector3(270, 0, 0));

                cubeList.Add(obj);

                MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
                renderer.material.SetColor("_Color", Color.white);

            }
        }
	}
	
	Vector3[] PathControlPointGenerator(Vector3[] path)
	{
		//Create and store path points:
		Vector3[] vector3s;
		// One padding slot is added at each end and filled with a copy of the endpoint, so the
		// curve starts and ends exactly on the first and last waypoints; P0..P3 becomes
		// P0,P0,P1,P2,P3,P3.
		int offset = 2;
		vector3s = new Vector3[path.Length +  offset];
		Array.Copy(path,0,vector3s,1,path.Length);
		{
			vector3s[0] = vector3s[1];
			vector3s[vector3s.Length-1] = vector3s[vector3s.Length-2];
			if (vector3s[1] == vector3s[vector3s.Length-2])
			{
				// When the first and last waypoints coincide, the path is a loop, and the padding
				// takes the neighbours across the seam instead; P0,P1,P2,P0 pads to
				// P2,P0,P1,P2,P0,P1.
				Vector3[] tmpLoopSpline = new Vector3[vector3s.Length]; 
				Array.Copy(vector3s,tmpLoopSpline,vector3s.Length);
				tmpLoopSpline[0] = tmpLoopSpline[tmpLoopSpline.Length-3];
				tmpLoopSpline[tmpLoopSpline.Length-1] = tmpLoopSpline[2];
				vector3s = new Vector3[tmpLoopSpline.Length];
				Array.Copy(tmpLoopSpline,vector3s,tmpLoopSpline.Length);
			}
		}
		
		return(vector3s);
	}

    // 按百分比在控制点之间做样条插值，并返回所在段的下标
    Vector3 Interp(Vector3[] pts, float t, out int currPt)
    {
        // Uniform Catmull-Rom: four control points per segment, with u as the 0..1 position inside
        // the segment; currPt is capped at the last segment so that t = 1 lands on its end.
        int numSections = pts.Length - 3;
        currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        if (currPt <= 0)
            currPt = 0;
        if (pts.Length <= 3)
            return Vector3.zero;

        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];

        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }

    public void SetCurr(System.Object arg)
    {
        // The argument must be a string of the form solidEnd$dashedEnd naming waypoints; without a
        // '$', strs[1] throws. A second name of 0 leaves dashedIndex at 0, so no dashes are drawn.
        string path = (string)arg;
        string[] strs = path.Split('$');
        string str0 = strs[0];
        string str1 = strs[1];
        if (string.IsNullOrEmpty(str0))
            return;

        realLineIndex = 0;
        dashedIndex = 0;
        bool isFind = false;
        //遍历当前点数组，查询当前可行路径
        for (int i = 0, j = WayPoint.Length; i < j; ++i)
        {
            //不确定是否有相同的名字
            if (WayPoint[i].name.Equals(str0))
            {
                realLineIndex = i;
                isFind = true;
            }
            if (!str1.Equals("0" ))
            {
                if (WayPoint[i].name.Equals(str1))
                {
                    dashedIndex = i;
                }
            }
        }
        // An unknown first name other than 0 sets the index past every segment, so the whole route
        // is drawn solid; an empty first name has already returned without a redraw.
        if (!isFind && str0 != "0")
        {
            realLineIndex = WayPoint.Length;
        }
        DrawWayPoint();
    }

    /// <summary>
    /// 设置地图寻路虚线的显示状态
    /// </summary>
    /// <param name="arg"></param>
    public void SetDashedVisible(System.Object arg)
    {
        bool bVisible = System.Convert.ToBoolean(arg);
        for (int i = 0, j = cubeList.Count; i < j; ++i)
        {
            cubeList[i].SetActive(bVisible);
        }
    }

    /// <summary>
    /// 播放虚线动画
    /// </summary>
    /// <param name="arg"></param>
    public void PlayDashedAnimation(System.Object arg)
    {
        m_dashedPlay = true;
        m_nDashedIndex = 0;

        // The argument must be a GameObject or null; cubes are only switched on here, never
        // hidden, so they appear one by one only if they were hidden beforehand.
        m_receiver = (GameObject)arg;
    }

    void Update()
    {
        if (m_dashedPlay)
        {
            if (m_nDashedIndex < cubeList.Count)
            {
                // One dash appears every fifth frame, so 12 dashes take about 60 frames.
                if (Time.frameCount % 5 == 0)
                {
                    cubeList[m_nDashedIndex].SetActive(true);
                    m_nDashedIndex++;
                }
            }
            else
            {
                if (m_receiver != null)
                {
                    // Sent once, after all dashes are shown; DontRequireReceiver avoids an error
                    // if nothing handles it.
                    m_receiver.SendMessage("DashedPlayFinished", null, SendMessageOptions.DontRequireReceiver);
                }

                m_dashedPlay = false;
            }
        }
    }
}
