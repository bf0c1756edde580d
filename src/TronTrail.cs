using UnityEngine;
using System.Collections.Generic;

class TronTrailSectionPart
{
	public Vector3 point;
	public Vector3 upDir;

	public float time;

	public TronTrailSectionPart(){}
	public TronTrailSectionPart(Vector3 p, float t)
	{
		point = p;
		time = t;
	}
}
    /**
     * TrailPart
     **/
public class TrailManange : MonoBehaviour
{
	
	/***** how this effect dependent on quality 	*********/	
	/***** default 	simple < highRow < highColumn < highest */	
	/************************************************************/


	
	public enum eQuality
	{
		simple,		// depend on deltaTime
		highRow,	// depend on time interval and vertexCount
		highColumn,	// depend on deltaTime
		highest,	// depend on time interval and vertexCount
	}

	[SerializeField]
	private eQuality m_quality = eQuality.highest;
	[SerializeField]
	private float m_minDistance = 0.2f;
	[SerializeField]
	private float m_startWidth= 0f;
	[SerializeField]
	private float m_endWidth= 0f;
	[SerializeField]
	private Color m_startColor = Color.white;
	[SerializeField]
	private Color m_endColor = new Color(1,1,1,0);
	private bool m_alwaysUp = false;

	[SerializeField]
	private float m_vertexDesiredTime = 0f;
	private float m_fadeInTime = 0.2f;
	[SerializeField]
	private float m_fadeOutTime = 0.5f;
	private float m_desiredTime;
	[SerializeField]
	private float m_delayTime = 0f;
	[SerializeField]
	private float m_continueTime = 0f;
	[SerializeField]
	private eStartOption m_startOption = eStartOption.None;
	[SerializeField]
	private bool m_endToDisable = true;
	[SerializeField]
	private Material m_material;

	private float m_timeTransitionSpeed = 1;
	private float desiredTime = 0;

	private Vector3 m_position; //make this a member, so it doesn't hve to be created everytime we need it
	private TronTrailSectionPart m_currentSection; //again make this a member for performance
	private Matrix4x4 m_localSpaceTransform = new Matrix4x4(); //trail is recorded to local space instead of world space

	private float m_clampDeltaTime = 0.033f;
	private List<TronTrailSectionPart> m_sections = new List<TronTrailSectionPart>(); ///each update we record a trail section
	private Mesh m_mesh; //again, create this once
	private Vector3[] m_vertices;
	private Color[] m_colors;
	private Vector2[] m_uv;

	private bool m_gatherDeltaTimeAutomatically = true; // for simple and highColumn
	private float m_subsectionIncrement = 0.005f;	// for simple and highColumn, if m_gatherDeltaTimeAutomatically is false, you need set this value manually for trail quality
	private float m_minSubsectionIncrement = 0.005f;	// for simple and highColumn,
	private int m_vertexCount = 4;	// for highRow and highest, at least 3.
	private int m_uvIgnoreIndex = 1;	// for highRow and highest, uvIgnoreIndex is corresponded to m_vertexCount, if m_vertexCount is n, valid value range is 0 -- n-3

	public enum eStartOption
	{
		None,
		StartUpdate,
		PlayAwake,
	}
	
	public float VertexDesiredTime
	{
		get{
			return m_vertexDesiredTime;
		}
		set{
			m_vertexDesiredTime = value;
		}
	}
	public float FadeOutTime
	{
		get{
			return m_fadeOutTime;
		}
		set{
			m_fadeOutTime = value;
		}
	}
	
	public float DelayTime
	{
		get{
			return m_delayTime;
		}
		set{
			m_delayTime = value;
		}
	}
	public float ContinueTime
	{
		get{
			return m_continueTime;
		}
		set{
			m_continueTime = value;
		}
	}
	public eStartOption StartOption
	{
		get{
			return m_startOption;
		}
	}
	public bool EndToDisable
	{
		get{
			return m_endToDisable;
		}
	}

	private Transform m_myTran;
	private Material m_specialMat;
	public Material SpecialMat
	{
		get{
			return m_specialMat;
		}
		set{
			m_specialMat = value;
		}
	}

	void Start()
	{
		if(!Init())
		{
			this.enabled = false;
			return;
		}

		if (m_startOption != eStartOption.None)
		{
			StartTrail();
		}
	}
	private bool Init()
	{
		if (m_material == null)
		{
			Debug.LogError("TrailPart material is null");
			return false;
		}

			//make components if needed
		MeshFilter mf = this.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (mf == null) //if not available, create a new mesh filter
		{
			mf = this.gameObject.AddComponent<MeshFilter>();
		}
		m_mesh = mf.mesh; //if available use it

			//make components if needed
		MeshRenderer mr = this.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (mr == null) //if not available, create a new mesh filter
		{
			mr = this.gameObject.AddComponent<MeshRenderer>();
			mr.material = m_material;
		}
		if (m_specialMat != null)
		{
			mr.material = m_specialMat;
		}
		else 
		{
			mr.material = m_material;
		}

		m_myTran = this.transform;
		m_minDistance = (m_minDistance < 0.1f) ? 0.1f : m_minDistance;
		m_vertexCount = (m_vertexCount < 3) ? 3 : m_vertexCount;
		m_quality = m_alwaysUp ? eQuality.simple : m_quality;
		if (m_startOption != eStartOption.None)
		{
			m_endToDisable = true;
		}
		return true;
	}

	/************************************************************/
	/*	  called by outer person
	*	state into ready to Update
	**/
	public void StartTrail()
	{
		if(!Init())
		{
			this.enabled = false;
			return;
		}
		StartTrail(m_vertexDesiredTime, m_fadeInTime);
	}

	/************************************************************/
	/*	  called by outer person
	*	state into ready to fade out
	**/
	public void FadeOut()
	{
		FadeOut(m_fadeOutTime);
	}
	/************************************************************/
	/*	  called when state is eTrailState.None And StartTrail is called
	*	state into ready to Update
	*	m_desiredTime 		= 	timeToTweenTo;
	*	fadeInTime 	=	fadeTime;
	**/
	public void StartTrail(float timeToTweenTo, float fadeInTime)
	{
		m_desiredTime = timeToTweenTo;

		if (desiredTime != m_desiredTime)
		{
			m_timeTransitionSpeed = Mathf.Abs(m_desiredTime - this.desiredTime) / (fadeInTime);
		}
		if (desiredTime <= m_clampDeltaTime) 
		{
			desiredTime = m_clampDeltaTime;
		}
		switch (m_state)
		{
			case eTrailState.Update:
			{
				break;
			}
			case eTrailState.None:
			{

				if (m_delayTime > 0)
				{
					SetState(eTrailState.Wait);
				}	
				else
				{
					SetState(eTrailState.Update);
					if (m_startOption == eStartOption.PlayAwake)
					{
						ForStateUpdate(Time.time);
					}
				}
				break;
			}
			case eTrailState.Wait:
			{
				break;
			}
			case eTrailState.Leave:
			{
				SetState(eTrailState.Update);
				break;
			}
		}
	}
	
	/************************************************************/
	/*	  called when state is Leave And FadeOut is called
	*	state into ready to None
	*	m_desiredTime = 0;
	*	fadeInTime 	=	fadeTime;
	**/
	public void FadeOut(float fadeTime)
	{
		m_desiredTime 		= 	0;
		if (desiredTime > 0)
		{
			m_timeTransitionSpeed = Mathf.Abs(m_desiredTime - this.desiredTime) / (fadeTime);
		}
		SetState(eTrailState.Leave);
	}

	enum eTrailState
	{
		None,
		Wait,
		Update,
		Leave,
	}
	private eTrailState m_state = eTrailState.None;
	private float m_currentLastTime = 0;
	private float m_currentIncrement;
	private Vector3 m_curFramePosition;
	private Vector3 m_lastPosition;
	private Quaternion m_curFrameRotation;
	private Quaternion m_lastRotation;
	private Quaternion m_tempRotation;

	private void Iterate(float iterateTime)
	{
			
		m_position = m_myTran.position;

		float sqRes = 0;
		if (m_sections.Count > 0)
		{
			sqRes = (m_sections[0].point - m_position).sqrMagnitude;
		}
		TronTrailSectionPart trailSectionPart;
		if (m_sections.Count == 0 || sqRes > m_minDistance * m_minDistance) 
		{
			trailSectionPart = new TronTrailSectionPart();
			trailSectionPart.point = m_position;
			if (m_alwaysUp)
			{
				trailSectionPart.upDir = Vector3.up;
			}
			else
			{
				trailSectionPart.upDir = m_myTran.up;
			}
			trailSectionPart.time = iterateTime;
			m_sections.Insert(0, trailSectionPart); // recorded the most recent forsection
		}
	}
		/// 经常调用的方法 用于中间插值  
		/// curtime 当前时间 
		/// deltaTime 上次更新时间与 当前时间的差值
	private void Iterate(float curTime, float deltaTime)
	{
		TronTrailSectionPart trailSectionPart;
		if (m_sections.Count <= 0) 
		{
			trailSectionPart = new TronTrailSectionPart();
			trailSectionPart.point = m_myTran.position;
			if (m_alwaysUp)
			{
				trailSectionPart.upDir = Vector3.up;
			}
			else
			{
				trailSectionPart.upDir = m_myTran.up;
			}
			trailSectionPart.time = curTime;
			m_sections.Insert(0, trailSectionPart); 
			

			m_lastPosition = m_myTran.position;
			m_lastRotation = m_myTran.rotation;
			return ;
		}
		m_curFramePosition = m_myTran.position;
		m_curFrameRotation = m_myTran.rotation;

		float t =  0;
		while (m_currentIncrement < deltaTime )
		{
			m_currentIncrement += m_subsectionIncrement;
			t = m_currentIncrement / deltaTime; // normalized
			m_position = Vector3.Lerp(m_lastPosition, m_curFramePosition, t);


			float sqMagnitude = (m_sections[0].point - m_position).sqrMagnitude;
			// recorded a trail section
			if (sqMagnitude > m_minDistance * m_minDistance) 
			{
				trailSectionPart = new TronTrailSectionPart();
				trailSectionPart.point = m_position;
				
				if (m_alwaysUp)
				{
					trailSectionPart.upDir = Vector3.up;
				}
				else
				{
					m_tempRotation = Quaternion.Lerp(m_lastRotation, m_curFrameRotation, t);
					trailSectionPart.upDir = m_tempRotation * Vector3.up;
				}
				trailSectionPart.time = curTime - deltaTime + m_currentIncrement;				

					// recorded the most recent forsection
				m_sections.Insert(0, trailSectionPart);

			}
		}

		//trail update 
		m_currentIncrement -= deltaTime;
		m_lastPosition = m_curFramePosition;
		m_lastRotation = m_curFrameRotation;
	}

	private void LateUpdate()
	{
		if(m_state == eTrailState.None)
		{
			return ;
		}

		float time = Time.time;
		switch (m_state)
		{
			case eTrailState.Wait:
			{
				ForStateWait(time);
				break;
			}	
			case eTrailState.Update:
			{
				ForStateUpdate(time);
				break;
			}
			case eTrailState.Leave:
			{
				ForStateLeave(time);
				break;
			}
		}
    }
	private void ForStateWait(float timeNow)
	{
		if (timeNow - m_currentLastTime >= m_delayTime)
		{
			SetState(eTrailState.Update);
		}
	}
	private bool ForStateUpdate(float timeNow)
	{
			//continue time to fade out trail
		if (m_state == eTrailState.Update && (timeNow - m_currentLastTime >= m_continueTime))
		{
			FadeOut();
		}	
			// timeScale
		if (m_gatherDeltaTimeAutomatically)
		{
			m_clampDeltaTime = Mathf.Clamp(Time.deltaTime / Time.timeScale, 0, 0.066f);
			m_subsectionIncrement =  Mathf.Clamp(m_subsectionIncrement, m_minSubsectionIncrement, m_clampDeltaTime);
		}
		if (m_clampDeltaTime > 0)
		{
	
			if (desiredTime > 0)
			{
				switch(m_quality)
				{
					case eQuality.simple:
					{
						Iterate(timeNow);
						return UpdateTrail(timeNow, m_clampDeltaTime);
					}
					case eQuality.highRow:
					{
						Iterate(timeNow);
						return UpdateTrail(timeNow, m_clampDeltaTime, m_vertexCount);
					}
					case eQuality.highColumn:
					{
						Iterate(timeNow, m_clampDeltaTime);
						return UpdateTrail(timeNow, m_clampDeltaTime);
					}
					case eQuality.highest:
					{
						Iterate(timeNow, m_clampDeltaTime);
						return UpdateTrail(timeNow, m_clampDeltaTime, m_vertexCount);
					}
				}
				return false;
			}
			else
			{
				CloseTrail();
				SetState(eTrailState.None);
				return false;
			}
		}
		return false;
	}
	private void ForStateLeave(float timeNow)
	{
		if (!ForStateUpdate(timeNow))
		{
			SetState(eTrailState.None);
		}
	}

	private void SetState(eTrailState state)
	{
		m_state = state;
		m_currentLastTime = Time.time;
	}

	/************************************************************/
	/*	  called every frame
	*	while clampDeltaTime > 0::clampDeltaTime = Mathf.Clamp(Time.deltaTime / Time.timeScale, 0, 0.066f);
	**/
	private bool UpdateTrail(float currentTime, float deltaTime)
	{
		m_mesh.Clear();

		int a = m_sections.Count;
		if (a <= 0)
		{
			return false;
		}

		// Remove old
		while( a > 0 && currentTime > m_sections[a - 1].time + desiredTime)
		{
			m_sections.RemoveAt(m_sections.Count - 1);
			--a;
		}

			// desiredTime corresponds fadeOutTime
			//first size of lateupdate call according to fadeInTime then till 0 accrording to fadeOutTime
		if (desiredTime != m_desiredTime)
		{
			float k = deltaTime * m_timeTransitionSpeed;
			desiredTime = (desiredTime > m_desiredTime) ? Mathf.Max(desiredTime - k, m_desiredTime) : Mathf.Min(desiredTime + k, m_desiredTime);
		}
		if (a < 2)
		{
			return true;
		}
		
		m_vertices = new Vector3[ a * 2];
		m_colors = new Color[ a * 2];
		m_uv = new Vector2[ a * 2];
		
			//set base data
		m_currentSection = m_sections[0];
		
		   // Transform to local space. this keeps coordiantes stable
		m_localSpaceTransform = transform.worldToLocalMatrix;
		
			// Add new
		float minTime = m_sections[a - 1].time;
		float totalTime = m_sections[0].time - minTime;
		float width;
		int i;
		float t;	// timeLerpedBetweenMinAndMax
		Vector3 upDir;
		Color color;
			// a > 2
		for (i = 0; i < a; i++)
		{				
			m_currentSection = m_sections[i];
				
			t =  1 - ((m_currentSection.time - minTime) / totalTime);
			upDir = m_currentSection.upDir;

			m_vertices[i * 2] = m_localSpaceTransform.MultiplyPoint(m_currentSection.point);	// local coordinate system
			width = Mathf.Lerp(m_startWidth, m_endWidth, t);
			m_vertices[i * 2 + 1] = m_localSpaceTransform.MultiplyPoint(m_currentSection.point + upDir * width );
				// uv base on fort part(m_startWidth) to end part(m_endWidth)
			m_uv[i * 2] = new Vector2(t, 0);
			m_uv[i * 2 + 1] = new Vector2(t, 1);
			color = Color.Lerp(m_startColor, m_endColor, t);
			m_colors[i * 2] = color;
			m_colors[i * 2 + 1] = color;
		}
		
		int[] triangles = new int[(a - 1) * 6];
		for (i = 0; i < triangles.Length / 6; i++)
		{
			triangles[i * 6] 		= i * 2;
			triangles[i * 6 + 1] 	= i * 2 + 1;
			triangles[i * 6 + 2] 	= i * 2 + 2;
			triangles[i * 6 + 3] 	= i * 2 + 2;
			triangles[i * 6 + 4] 	= i * 2 + 1;
			triangles[i * 6 + 5] 	= i * 2 + 3;
		}		  
		
		////
		m_mesh.vertices = m_vertices;
		m_mesh.colors = m_colors;
		m_mesh.uv = m_uv;
		
		m_mesh.triangles = triangles;
		return true;
	}
	private bool UpdateTrail(float currentTime, float deltaTime, int vertexCount)
	{
		m_mesh.Clear();
		
		int a = m_sections.Count;
		if (a <= 0)
		{
			return false;
		}
		
			// Remove old
		while (a > 0 && currentTime > m_sections[a - 1].time + desiredTime)
		{
			m_sections.RemoveAt(m_sections.Count - 1);
			--a;
		}


		if (desiredTime != m_desiredTime)
		{
			float k = deltaTime * m_timeTransitionSpeed;
			desiredTime = (desiredTime > m_desiredTime) ? Mathf.Max(desiredTime - k, m_desiredTime) : Mathf.Min(desiredTime + k, m_desiredTime);
		}
		if (a < 2)
		{
			return true;
		}
		
		int totalVertices = vertexCount * a;
		m_vertices = new Vector3[totalVertices];
		m_colors = new Color[totalVertices];
		m_uv = new Vector2[totalVertices];
		m_currentSection = m_sections[0];
		
		// Transform to local space. this keeps coordiantes stable
		m_localSpaceTransform = transform.worldToLocalMatrix;
		
			// Add new
		float minTime = m_sections[a - 1].time;
		float totalTime = m_sections[0].time - minTime;

		float lerp;
		Color color;
		Vector3 upDir;
		int i;
		int vertexCount1 = vertexCount - 1;
		int index;
		float width;
		int j;
			//a > 2 and 
		//vertexCount >= 3
		for (i = 0; i < a; i++)
		{				
			m_currentSection = m_sections[i];
			
			lerp =  1 - ((m_currentSection.time - minTime) / totalTime);
            upDir = m_currentSection.upDir;
			
			color = Color.Lerp(m_startColor, m_endColor, lerp);
			for (j = 0; j < vertexCount; j++)
			{
				index = i * vertexCount + j;
				width = Mathf.Lerp(m_startWidth, m_endWidth, lerp);
				m_vertices[index] = m_localSpaceTransform.MultiplyPoint(m_currentSection.point + upDir * width * j/ vertexCount1);
					// j column'uv is always base on fort part(m_startWidth) to end part(m_endWidth)
				if (j < m_uvIgnoreIndex)
				{
					m_uv[index] =  new Vector2(lerp, 0);
				}
				else
				{
					m_uv[index] =  new Vector2(lerp, (float)(j - m_uvIgnoreIndex)/ (vertexCount1-  m_uvIgnoreIndex));
				}
				m_colors[index] = color;
			}			
		}

		// a > 2
		//vertexCount >= 3
		int triangleBLineNum = a - 1;
		int triangleLoopNum = 6 * vertexCount1;

		int tri;
		int[] triangles = new int[triangleBLineNum * triangleLoopNum];
		int index1;
		int triangleIndex;
		
		for (tri = 0; tri < triangleBLineNum; tri++)
		{
			index1 = tri * triangleLoopNum;						
			for (j = 0; j < vertexCount1; j++)
			{
				index = tri * vertexCount + j;

				triangleIndex = index1 + 6 * j; 
				triangles[triangleIndex] 		= index;
				triangles[triangleIndex + 1] 	= index + 1;
				triangles[triangleIndex + 2] 	= index + vertexCount;
				triangles[triangleIndex + 3] 	= index + vertexCount;
				triangles[triangleIndex + 4] 	= index + 1;
				triangles[triangleIndex + 5] 	= index + vertexCount + 1;

			}
			
		}
		
		////
		m_mesh.vertices = m_vertices;
		m_mesh.colors = m_colors;
		m_mesh.uv = m_uv;
		
		m_mesh.triangles = triangles;
		return true;
	}

	/************************************************************/
	/*	  called when state is None or Leave
	**/
	private void CloseTrail()
	{
		if (m_endToDisable)
		{
			this.enabled = false;
			return;
		}
		ClearTrail();
	}
	private void ClearTrail()
	{
		m_desiredTime = 0;
		desiredTime = 0;
		
		if (m_mesh != null)
		{
			m_mesh.Clear();
			m_sections.Clear();
		}
		//Using scene's sharematerial
		m_specialMat = null;
	}

	void OnDisable()
	{
		ClearTrail();
		m_state = eTrailState.None;
	}
	void OnEnable()
	{
		if (m_startOption != eStartOption.None)
		{
			StartTrail();
		}
	}
}
