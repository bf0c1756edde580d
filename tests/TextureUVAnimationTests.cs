/*
 * Checks the component that plays a 2 x 2 sprite sheet on a renderer. Each test builds a sheet
 * whose tiles have known solid colours, attaches it through Animated, and steps the engine in 0.25
 * s frames. It then reads back the texture the component put on the material, so a frame's colour
 * tells which tile was cut out, and the log captured by Errors shows the rejected cases.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TextureUVAnimationTests : EngineTest
{
    // Top-left, top-right, bottom-left, bottom-right.
    static readonly Color[] Tiles = { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1) };

    // A 2 x 2 sheet of tiles of size / 2 pixels, in the order above.
    static Texture2D Sheet(int size, Func<int, Color> tile)
    {
        Texture2D sheet = new Texture2D(size, size);
        int half = size / 2;
        for (int i = 0; i < 4; i++)
            sheet.SetPixels(i % 2 * half, (1 - i / 2) * half, half, half, Enumerable.Repeat(tile(i), half * half).ToArray());
        return sheet;
    }

    /// <summary>
    /// Builds a 4 x 4 sheet cut into 2 x 2 tiles that starts after 0.5 s, and relies on the object
    /// already having a MeshRenderer whose material the test can inspect.
    /// </summary>
    static TextureUVAnimation Animated(out Renderer renderer, out Material material)
    {
        TextureUVAnimation animation = new GameObject("face").AddComponent<TextureUVAnimation>();
        renderer = animation.GetComponent<MeshRenderer>();
        renderer.material = material = Mat("face");
        animation.mTex = Sheet(4, i => Tiles[i]);
        animation.mTilingsX = animation.mTilingsY = 2;
        animation.mStartTime = 0.5f;
        return animation;
    }

    /// <summary>
    /// GetPixels reads rows bottom up, so index 3 is the upper-right pixel of the 2 x 2 frame; each
    /// tile is one colour, so that pixel stands for the whole frame.
    /// </summary>
    static Color Shown(Material material) => ((Texture2D)material.mainTexture).GetPixels(0, 0, 2, 2)[3];

    [Fact]
    public void ShowsTheTilesFromTopLeft_OneEveryInterval_AfterTheStartTime()
    {
        TextureUVAnimation animation = Animated(out Renderer renderer, out Material material);
        animation.isDestroyMyself = false;

        // Two frames reach exactly the 0.5 s start time, yet nothing is shown; the third frame, at
        // 0.75 s, shows the first tile.
        Host.Run(2, 0.25f);
        Assert.False(renderer.enabled);
        Assert.Null(material.mainTexture);
        Host.Run(1, 0.25f);
        for (int i = 0; i < 4; i++)
        {
            Assert.True(renderer.enabled);
            Assert.Equal(2, ((Texture2D)material.mainTexture).width);
            Assert.Equal(Tiles[i], Shown(material));
            // A tile stays for four frames, one second at 0.25 s a frame.
            Host.Run(3, 0.25f);
            Assert.Equal(Tiles[i], Shown(material));
            Host.Run(1, 0.25f);
        }
    }

    [Fact]
    public void TheBackTexture_GivesEachFrameItsAlpha_OnlyWhenItMatchesInSize()
    {
        TextureUVAnimation matching = Animated(out _, out Material matchingMaterial);
        matching.mBack = Sheet(4, i => new Color(0, 0, 0, 0.2f * (i + 1)));
        TextureUVAnimation other = Animated(out _, out Material otherMaterial);
        other.mBack = Sheet(8, i => new Color(0, 0, 0, 0.5f));

        // Seven frames bring up the second tile, so the matching sheet gives it the alpha of its
        // own tile 1, 0.2 × 2 = 0.4, while the 8 x 8 sheet is refused and that frame keeps full
        // alpha.
        string log = Errors(() => Host.Run(7, 0.25f));

        Assert.Equal(new Color(0, 1, 0, 0.4f), Shown(matchingMaterial));
        Assert.Equal(Tiles[1], Shown(otherMaterial));
        Assert.Contains("BackTexture's size is not equal FrontTexture!", log);
    }

    [Fact]
    public void AfterLoopTimesPasses_DestroysItself_OrKeepsTheLastFrame_AndMinusOneLoops()
    {
        TextureUVAnimation destroyed = Animated(out _, out _);
        TextureUVAnimation kept = Animated(out _, out Material keptMaterial);
        kept.isDestroyMyself = false;
        TextureUVAnimation looping = Animated(out _, out Material loopingMaterial);
        looping.LoopTimes = -1;

        // The non-looping sheets survive fourteen frames; during the fifteenth the default one
        // destroys its GameObject, which Unity then compares equal to null.
        Host.Run(14, 0.25f);
        Assert.True(destroyed.gameObject != null);
        Host.Run(1, 0.25f);
        Assert.True(destroyed.gameObject == null);
        // Nineteen frames in, the kept one still holds the last tile, while the one with LoopTimes
        // -1 has wrapped to the first.
        Host.Run(4, 0.25f);

        Assert.Equal(Tiles[3], Shown(keptMaterial));
        Assert.Equal(Tiles[0], Shown(loopingMaterial));
    }

    [Fact]
    public void WithoutATexture_LogsAndDisablesItself()
    {
        TextureUVAnimation animation = Animated(out Renderer renderer, out Material material);
        animation.mTex = null;

        string log = Errors(() => Host.Run(5, 0.25f));

        Assert.Contains("fatal error  no texture", log);
        Assert.False(animation.enabled);
        Assert.Null(material.mainTexture);
    }
}
