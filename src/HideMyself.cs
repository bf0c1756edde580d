/*
 * After DelayTime seconds from Start, deactivates either this whole object or only its direct
 * children, then sets DelayTime to -1 so it happens only once.
 */
using UnityEngine;

public class HideMyself : MonoBehaviour {

    /// <summary>
    /// 延时消失时间
    /// </summary>
	public float DelayTime = -1;
	public eHideMySelfState _state = eHideMySelfState.MeAndChildren;
	
    private float _startTime = 0;
	// Use this for initialization
	void Start ()
    {
       _startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // -1 means disabled; because Start runs only once, re-enabling the object does not restart
        // the countdown.
        if (-1 == DelayTime)
            return;
		if (Time.time - _startTime >= DelayTime)
        {
			switch (_state)
			{
			case eHideMySelfState.MeAndChildren:
				gameObject.SetActive(false);
				break;
			case eHideMySelfState.OnlyChildren:
				SetChildActive(transform, false);
				break;
			}
            DelayTime = -1;
        }
	}

    void SetChildActive(Transform target,bool active)
    {
        int iCount = target.childCount;
        Transform t;
        for (var i = 0; i < iCount; ++i)
        {
            t = target.GetChild(i);
            t.gameObject.SetActive(active);
        }
    }
}
