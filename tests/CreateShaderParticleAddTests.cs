/*
 * Checks, one 0.25 s frame at a time, the material CreateShaderParticleAdd puts on a renderer: its
 * shader name is Base plus the signed depth, and it holds the component's alpha, color and
 * textures. A depth of 15 is stored as 10, an unchanged depth keeps the material, and a new depth
 * rebuilds it with the old values. A shader already held under Base plus the bare number is
 * reused, and particle mode needs a ParticleSystem.
 */
using UnityEngine;
using Xunit;

public class CreateShaderParticleAddTests : EngineTest
{
    const string Base = "MyMobile/Particles/ParticleAdd Diff";

    /// <summary>
    /// Hands back the object's MeshRenderer so the test can read what the component put on it.
    /// </summary>
    static CreateShaderParticleAdd Particle(int depth, out Renderer renderer)
    {
        GameObject go = new GameObject("fx");
        renderer = go.AddComponent<MeshRenderer>();
        CreateShaderParticleAdd particle = go.AddComponent<CreateShaderParticleAdd>();
        particle.m_depth = depth;
        return particle;
    }

    [Fact]
    public void MeshMode_GivesTheRendererAMaterialNamedFromTheDepth_WithTheStoredValues()
    {
        Texture2D texture = new Texture2D(1, 1), mask = new Texture2D(1, 1);
        CreateShaderParticleAdd up = Particle(3, out Renderer upRenderer);
        up.m_color = new Color(1, 0, 0, 1);
        up.m_particleTexture = texture;
        up.m_mask = mask;
        Particle(-2, out Renderer downRenderer);

        // Both objects are served in the same frame; +3 and -2 show that the sign is written
        // either way.
        Host.Run(1, 0.25f);

        Material material = upRenderer.material;
        Assert.Equal(Base + "+3", material.shader.name);
        Assert.Equal(Base + "-2", downRenderer.material.shader.name);
        Assert.Equal(up.m_alpha, material.GetColor("_Alpha"));
        Assert.Equal(new Color(1, 0, 0, 1), material.GetColor("_Color"));
        Assert.Same(texture, material.GetTexture("_MainTex"));
        Assert.Same(mask, material.GetTexture("_MaskTex"));
    }

    [Fact]
    public void DepthOutsideTheRange_IsClamped_AndThenSeenAsNoChange()
    {
        CreateShaderParticleAdd particle = Particle(15, out Renderer renderer);
        Host.Run(1, 0.25f);
        Material first = renderer.material;

        // This frame sees the clamped 10 as no change, so the first material must stay.
        Host.Run(1, 0.25f);

        Assert.Equal(10, particle.m_depth);
        Assert.Equal(Base + "+10", first.shader.name);
        Assert.Same(first, renderer.material);
    }

    [Fact]
    public void ChangingTheDepth_RebuildsTheMaterial_KeepingItsValues()
    {
        CreateShaderParticleAdd particle = Particle(3, out Renderer renderer);
        Host.Run(1, 0.25f);
        Material old = renderer.material;
        // Set on the live material, not on the component, yet it must reach the rebuilt one.
        old.SetColor("_Color", new Color(0, 1, 0, 1));

        particle.m_depth = 4;
        Host.Run(1, 0.25f);

        Assert.NotSame(old, renderer.material);
        Assert.Equal(Base + "+4", renderer.material.shader.name);
        Assert.Equal(new Color(0, 1, 0, 1), renderer.material.GetColor("_Color"));
    }

    [Fact]
    public void AShaderAlreadyHeldUnderTheLookedUpName_IsUsed()
    {
        // Made only for its shader, which is named Base and 3 with no plus sign.
        Shader pooled = new Material("Shader \"" + Base + "3\" { }").shader;
        Particle(3, out Renderer fresh);
        CreateShaderParticleAdd changing = Particle(2, out Renderer swapped);
        Host.Run(1, 0.25f);
        Material before = swapped.material;
        before.SetColor("_Color", new Color(0, 0, 1, 1));

        // Going from 2 to 3 finds that shader, so the existing material is kept and only its
        // shader is swapped; the blue color shows that no rebuild happened.
        changing.m_depth = 3;
        Host.Run(1, 0.25f);

        Assert.Same(pooled, fresh.material.shader);
        Assert.Same(before, swapped.material);
        Assert.Same(pooled, before.shader);
        Assert.Equal(new Color(0, 0, 1, 1), before.GetColor("_Color"));
    }

    [Fact]
    public void ParticleMode_UsesTheParticleSystemsRenderer_OrDisablesItself()
    {
        GameObject system = new GameObject("system");
        system.AddComponent<ParticleSystem>();
        Renderer systemRenderer = system.AddComponent<MeshRenderer>();
        system.AddComponent<CreateShaderParticleAdd>().m_isParticle = true;
        GameObject plain = new GameObject("plain");
        Renderer plainRenderer = plain.AddComponent<MeshRenderer>();
        CreateShaderParticleAdd noSystem = plain.AddComponent<CreateShaderParticleAdd>();
        noSystem.m_isParticle = true;
        // Has no renderer at all, so it disables itself even without particle mode.
        CreateShaderParticleAdd noRenderer = new GameObject("bare").AddComponent<CreateShaderParticleAdd>();

        Host.Run(1, 0.25f);

        Assert.Equal(Base + "+0", systemRenderer.material.shader.name);
        Assert.False(noSystem.enabled);
        Assert.Null(plainRenderer.material);
        Assert.False(noRenderer.enabled);
    }
}
