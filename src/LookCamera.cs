/*
 * Turns this object each frame to face the object named Main Camera. With m_parallel set, the
 * camera's height is replaced by this object's own, so it only turns about the vertical axis.
 */
using UnityEngine;

public class LookCamera : MonoBehaviour {

    /// <summary>
    /// 是否是平行
    /// </summary>
    public bool m_parallel = true;

    private Transform m_transSelf;
    private Transform m_transCam;
    private Vector3 m_camPos;
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The camera is looked up on enable and retried every frame until one exists.
        if (!m_transCam)
        {
            Init();
        }
        if (!m_transCam)
            return;
        m_camPos = m_transCam.position;
        if (m_parallel)
            m_camPos.y = m_transSelf.position.y;
        m_transSelf.LookAt(m_camPos);
	}

    void Init()
    {
        GameObject obj = GameObject.Find("Main Camera");
        if (obj == null)
            return;
        m_transSelf = transform;
        m_transCam = obj.transform;
    }

    void OnEnable()
    {
        Init();
    }
}
