/*
 * Turns the particle about this object's up axis by 360 degrees times the clamped percent, so 0.25
 * gives 90 degrees.
 */
using UnityEngine;

public class UIEffectProgressBar : UIBaseProgress
{

	private float m_angle;
	private Quaternion m_rotation;
	public override void SetPercent(float percent)
	{
		base.SetPercent(percent);
		m_angle = 360 * m_percent;
		m_rotation = Quaternion.AngleAxis(m_angle, Vector3.up);
		m_transformParticle.rotation = m_transformSelf.rotation * m_rotation;
	}
}
