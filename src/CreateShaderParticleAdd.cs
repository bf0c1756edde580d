/*
 * Gives this object's renderer a material whose shader draws in the Transparent queue shifted by
 * m_depth. CreateShader clamps the depth and tries Shader.Find on a name built from it. If that
 * fails, it assembles the shader source text itself. Either way, the stored colors and textures
 * are pushed onto the material. Update watches m_depth and, when it changes, first reads the
 * current material values back so the rebuild keeps them.
 */
using UnityEngine;
using System.Collections;

public class CreateShaderParticleAdd : MonoBehaviour {

    private const string m_shaderShader = "Shader \"MyMobile/Particles/ParticleAdd Diff";
    private const string m_shaderProperties = "{ \n" +
                          "Properties {\n" +
                          "	_Alpha (\"Alpha\", Color) = (0.5,0.5,0.5,0.5)\n" +
                          "	_Color (\"Color\", Color) = (1,1,1,1)\n" +
                          "	_MainTex (\"Particle Texture\", 2D) = \"white\" {}\n" +
                          "	_MaskTex (\"Mask\",2D) = \"white\" {} \n" +
                          "}";

    private const string m_shaderName = "MyMobile/Particles/ParticleAdd Diff";
    public Color m_alpha = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public Color m_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// 选择是否是粒子系统
    /// </summary>
    public bool m_isParticle = false;
	/// <summary>
	/// 深度
	/// </summary>
    public int m_depth = 0;
	
	public Texture m_particleTexture;
	public Texture m_mask;
	
	private int m_currentDepth = 0;
	
	private Renderer m_render;
    private Material m_material = null;//防止收到balance的影响
    private string m_shaderSubShaderUp = "\n" +
                           "SubShader {\n" +
                           "	Tags { \"Queue\"=\"Transparent";
    private string m_shaderSubShaderDown = "\"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\" } \n" +
                           "	usepass \"MyMobile/Particles/ParticleAdd/PADD\" \n" +
                           "} \n" +
                           "}";
	// Use this for initialization
	void Start ()
    {
        // Particle mode needs a ParticleSystem on this object and uses its renderer; without one,
        // or without any renderer, the component disables itself and never builds a material.
        if (m_isParticle)
        {
            if (GetComponent<ParticleSystem>() == null)
            {
                this.enabled = false;
                return;
            }
            m_render = GetComponent<ParticleSystem>().GetComponent<Renderer>();
        }
        else
        {
            m_render = GetComponent<Renderer>();
        }

        if (m_render == null)
        {
            enabled = false;
            return;
        }

        CreateShader();
        
        // Recorded after CreateShader, which may have clamped m_depth, so Update compares against
        // the clamped value.
        m_currentDepth = m_depth;
	}

	// Update is called once per frame
	void Update ()
    {
        if (m_currentDepth == m_depth)
            return;

        // The current values are read back from the material so that edits made on it survive the
        // rebuild.
        GetColor("_Alpha", out m_alpha);
        GetColor("_Color", out m_color);
        GetTexture("_MainTex", out m_particleTexture);
        GetTexture("_MaskTex", out m_mask);
        CreateShader();
        m_currentDepth = m_depth;
	}

    /// <summary>
    /// 从shader池或者构造shader
    /// </summary>
    private void CreateShader()
    {
        // Values outside -10..10 are clamped; setting 15 becomes 10, and Update then sees no
        // further change.
        m_depth = Mathf.Clamp(m_depth, -10, 10);
        //从shader池中找shader的深度
        if (CheckShaderExist())
            return;

        //构造new shader
        string suffix = "";
        // The sign is written explicitly, so the queue text reads Transparent+3 for depth 3 and
        // Transparent-2 for depth -2.
        if (m_depth >= 0)
            suffix += ("+" + m_depth.ToString());
        else
            suffix += m_depth.ToString();

        string shader = m_shaderShader + suffix + "\" " + m_shaderProperties + m_shaderSubShaderUp + suffix + "\" " + m_shaderSubShaderDown;

        Destroy(m_material);
        m_material = new Material(shader);
        // HideAndDontSave keeps the runtime material out of the hierarchy and out of saved scenes.
        m_material.hideFlags = HideFlags.HideAndDontSave;
        m_render.material = m_material;

        ResetMaterialColor("_Alpha", m_alpha);
        ResetMaterialColor("_Color", m_color);
        ResetMaterialTexture("_MainTex", m_particleTexture);
        ResetMaterialTexture("_MaskTex", m_mask);
    }

    /// <summary>
    /// 检查shader池中是否有本shader
    /// </summary>
    /// <returns></returns>
    private bool CheckShaderExist()
    {
        // The lookup name appends the depth number directly; for example, -2 gives the base name
        // followed by -2.
        string shaderName = m_shaderName + m_depth;
        Shader shader = Shader.Find(shaderName);

        if (shader == null)
            return false;

        if (m_material == null)
        {
            m_material = new Material(shader);
            m_material.hideFlags = HideFlags.HideAndDontSave;
            m_render.material = m_material;
        }
        else
        {
            // Renderer.material returns this renderer's own material instance, so only its shader
            // is swapped, and the values are reapplied below.
            m_render.material.shader = shader;
        }

        ResetMaterialColor("_Alpha", m_alpha);
        ResetMaterialColor("_Color", m_color);
        ResetMaterialTexture("_MainTex", m_particleTexture);
        ResetMaterialTexture("_MaskTex", m_mask);

        return true;
    }

    /// <summary>
    /// 重置rendermaterial Color
    /// </summary>
    /// <param name="color"></param>
    private void ResetMaterialColor(string paramName, Color color)
    {
        m_render.material.SetColor(paramName, color);
    }

    private void ResetMaterialTexture(string paramName, Texture texture)
    {
        m_render.material.SetTexture(paramName, texture);
    }

    void OnDestroy()
    {
        Destroy(m_material);
    }

    private void GetColor(string paramName, out Color color)
    {
        color = m_render.material.GetColor(paramName);
    }

    private void GetTexture(string paramName, out Texture texture)
    {
        texture = m_render.material.GetTexture(paramName);
    }
}
