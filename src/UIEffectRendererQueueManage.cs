/*
 * Sets one render queue value on every material of the renderers under this object, inactive ones
 * included. Start collects the renderers and their material instances and then applies the queue.
 * The RendererQueue setter reapplies it only once Start has filled the renderer array and only
 * when the value changes. SetRendererVisable toggles all renderers together, and OnDestroy
 * destroys the collected materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEffectRendererQueueManage : MonoBehaviour {

	[SerializeField]
	private int m_rendererQueue = 3000;
	[SerializeField]
	private bool m_forward = true;	// 防止 处理机器后面的效果 不显示
	
	private Renderer[] m_renderers;
	private List<Material> m_materials = new List<Material>();
	
	public int RendererQueue
	{
		get{
			return m_rendererQueue;
		}
		set{
			if (m_rendererQueue != value)
			{
				m_rendererQueue = value;
				if (m_renderers != null)
					ResetRendererQueue(value);
			}
		}
	}
	public bool Forward
	{
		get{
			return m_forward;
		}
	}
	void Start()
	{
		GetRenderersAndMaterials();
		ResetRendererQueue(m_rendererQueue);
	}

	private void ResetRendererQueue(int queue)
	{
		if (m_materials.Count <= 0)
		{
			this.enabled = false;
			return ;
		}
		int len = m_materials.Count;
		for (int i = 0; i < len; i++)
		{
			// Both callers pass m_rendererQueue, so the field and the argument hold the same value
			// here.
			m_materials[i].renderQueue = m_rendererQueue;
		}
	}

	public bool SetRendererVisable(bool visable)
	{
		if (m_renderers.Length <= 0)
		{
			return false;
		}
		int len = m_renderers.Length;
		for (int i = 0; i < len; ++i)
		{
			m_renderers[i].enabled = visable;
		}
		return true;
	}
	private void GetRenderersAndMaterials()
	{
		m_renderers = GetComponentsInChildren<Renderer>(true);
		if (m_renderers.Length <= 0)
		{
			this.enabled = false;
			return;
		}
		int len = m_renderers.Length;
		for (int i = 0; i < len; ++i)
		{
			// Renderer.materials returns per-renderer copies, and these copies are what receive
			// the queue and are later destroyed.
			m_materials.AddRange(m_renderers[i].materials);
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < m_materials.Count; i++)
			Destroy(m_materials[i]);
	}
}
