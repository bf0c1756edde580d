/*
 * Adds particle movement to the base progress: x moves linearly from the start to the end marker,
 * and y moves between the down and up markers by the curve's value.
 */
using UnityEngine;

public class UIEffectLineBar : UIBaseProgress {

	public Transform m_transformStart;
	public Transform m_transformEnd;
	public Transform m_transformUp;
	public Transform m_transformDown;

	public AnimationCurve m_animationCurve;

	private Vector3 m_position = Vector3.zero;
	public override void SetPercent(float percent)
	{
		base.SetPercent(percent);
		m_position = transform.position;
		m_position.x = Mathf.Lerp(m_transformStart.position.x, m_transformEnd.position.x, percent);
		float curVal = GetCurveVal(percent);
		// For example, a curve value of 0.5 puts the particle halfway between the down and up
		// heights.
		m_position.y = Mathf.Lerp(m_transformDown.position.y, m_transformUp.position.y, curVal);
		m_transformParticle.position = m_position;
	}

	private float GetCurveVal(float percent)
	{
		return m_animationCurve.Evaluate(percent);
	}
}
