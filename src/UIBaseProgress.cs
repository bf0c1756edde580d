/*
 * Base progress display: Awake finds the particle transform by name when it is unassigned, and
 * SetPercent clamps to 0..1 and writes the result to the shader's _Percent property.
 */
using UnityEngine;

public class UIBaseProgress : MonoBehaviour {

	public Transform m_transformParticle;
	public string m_particleObjectName = "";


	protected float m_percent = 0;
	protected Material m_material;

	protected Transform m_transformSelf;
	void Awake()
	{
		if (m_transformParticle == null)
		{
			m_transformParticle = transform.FindChild(m_particleObjectName);
		}
		m_transformSelf = this.transform;
		// Renderer.material returns a copy owned by this object, which OnDestroy destroys.
		m_material = m_transformSelf.GetComponent<Renderer>().material;
	}

	void OnDestroy()
	{
		Destroy(m_material);
	}

	public float GetPercent()
	{
		return m_percent;
	}

	public Material GetMaterial()
	{
		return m_material;
	}
	public virtual void SetPercent(float percent)
	{
		m_percent = Mathf.Clamp01(percent);
		m_material.SetFloat("_Percent", m_percent);
	}

}
