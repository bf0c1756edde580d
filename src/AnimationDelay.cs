/*
 * Hides the direct children when it starts, then after DelayTime seconds shows them again and
 * plays every Animation found beneath the object. Start stops any clips that are already playing
 * and turns off autoplay, so nothing runs early. ResetTime restarts the countdown and hides the
 * children again, and the StopUpdate flag parks Update entirely.
 */
using UnityEngine;

public class AnimationDelay : MonoBehaviour {

    /// <summary>
    /// 延迟xx秒后执行动画
    /// </summary>
    public float DelayTime = 0;
    private float _StartTime = 0;
    private bool _bDo = false;
    [SerializeField]
    private bool _stopUpdate = false;
    public bool StopUpdate
    {
        get { return _stopUpdate; }
        set { _stopUpdate = value; }
    }
    private Animation[] m_ani;
    private int m_count;
    void Start()
    {
        m_ani = this.gameObject.GetComponentsInChildren<Animation>();
        m_count = m_ani.Length;
        for (int i = 0; i < m_count; i++)
        {
            if (m_ani[i].isPlaying)
            {
                m_ani[i].Stop();
            }
            m_ani[i].playAutomatically = false;
        }
        if (!_stopUpdate)
            ResetTime();
    }

    void Update()
    {
        if (_stopUpdate)
            return;
        if (!_bDo)
        {
            if (Time.time - _StartTime >= DelayTime)
            {
                SetChildActive(transform, true);
                // Queried again because the children were inactive until the line above, and
                // GetComponentsInChildren skips inactive objects by default.
                m_ani = this.gameObject.GetComponentsInChildren<Animation>();
                m_count = m_ani.Length;
                for (int i = 0; i < m_count; i++)
                {
                    m_ani[i].Play();
                }
                _bDo = true;
            }
        }
        else
        {
            // Update keeps running while any animation is not playing; once all of them report
            // playing in the same frame, updates stop until ResetTime is called.
            _stopUpdate = true;
            for (int i = 0; i < m_count; i++)
            {				
                if (!m_ani[i].isPlaying)
                {
                    _stopUpdate = false;
                }
            }
        }
    }

    public void ResetTime()
    {
        _StartTime = Time.time;
        _bDo = false;
        _stopUpdate = false;
        SetChildActive(transform, false);
    }

    private void SetChildActive(Transform target, bool active)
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
