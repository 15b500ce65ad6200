/*
 * Checks each colour effect by rendering one frame of a camera that carries only that effect, then
 * reading back what the rendering stub recorded. Render<T> opens the empty Camera scene registered
 * in the static constructor. It adds the effect to a new object, gives it a shader and lets the
 * test set its fields. It then steps the engine once and returns the destination of the single
 * recorded render. The tests read the pass and the values the effect set on its material. Where
 * the effect has nothing to do, such as a zero amount, they expect a plain copy with no material.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each image effect on a camera, one frame rendered by the engine loop.</summary>
public class EffectTests
{
    static EffectTests()
    {
        Engine.AddScene("Camera", () => { });
    }

    static RenderTexture Render<T>(Action<T> setup = null) where T : CC_Base
    {
        Engine.Open("Camera");
        T effect = new GameObject("Camera").AddComponent<T>();
        effect.shader = Shader.Find("Colorful");
        setup?.Invoke(effect);
        Engine.Step();
        RenderTexture destination = Engine.Rendered.Single().destination;
        // The destination was either copied plainly or drawn with the effect's own material, never
        // with another one.
        Assert.True(destination.drawnWith == null || destination.drawnWith == effect.material);
        return destination;
    }

    [Fact]
    public void LookupFilterPicksThePassOfTheColorSpace()
    {
        Texture lut = new Texture();
        RenderTexture gamma = Render<CC_LookupFilter>(e => { e.lookupTexture = lut; e.amount = 0.5f; });
        Assert.Equal(0, gamma.pass);
        Assert.Same(lut, gamma.drawnWith.GetTexture("_LookupTex"));
        Assert.Equal(0.5f, gamma.drawnWith.GetFloat("_Amount"));
        // The colour space is static and shared by every test, so the finally block puts it back
        // to Gamma even when the assertion fails.
        QualitySettings.activeColorSpace = ColorSpace.Linear;
        try
        {
            Assert.Equal(1, Render<CC_LookupFilter>(e => e.lookupTexture = lut).pass);
        }
        finally
        {
            QualitySettings.activeColorSpace = ColorSpace.Gamma;
        }
        // With no lookup texture set, the filter is expected to do a plain copy.
        Assert.Null(Render<CC_LookupFilter>().drawnWith);
    }

    [Fact]
    public void NegativeSendsItsAmountAndCopiesAtZero()
    {
        Assert.Equal(0.4f, Render<CC_Negative>(e => e.amount = 0.4f).drawnWith.GetFloat("_Amount"));
        Assert.Null(Render<CC_Negative>(e => e.amount = 0f).drawnWith);
    }

    [Fact]
    public void PhotoFilterSendsItsColorAndDensityAndCopiesAtZero()
    {
        Material m = Render<CC_PhotoFilter>(e => e.density = 0.6f).drawnWith;
        Assert.Equal(new Color(1.0f, 0.5f, 0.2f, 1.0f), m.GetColor("_RGB"));
        Assert.Equal(0.6f, m.GetFloat("_Density"));
        Assert.Null(Render<CC_PhotoFilter>(e => e.density = 0f).drawnWith);
    }

    [Fact]
    public void PosterizeSendsItsLevels()
    {
        Assert.Equal(8f, Render<CC_Posterize>(e => e.levels = 8).drawnWith.GetFloat("_Levels"));
    }

    [Fact]
    public void SharpenSendsThePixelSizeAndCopiesAtZeroStrength()
    {
        Material m = Render<CC_Sharpen>(e => e.strength = 2f).drawnWith;
        // The pixel size is one over the stub's fixed 1920 by 1080 screen.
        Assert.Equal(1f / 1920, m.GetFloat("_PX"));
        Assert.Equal(1f / 1080, m.GetFloat("_PY"));
        Assert.Equal(2f, m.GetFloat("_Strength"));
        Assert.Equal(0.05f, m.GetFloat("_Clamp"));
        Assert.Null(Render<CC_Sharpen>(e => e.strength = 0f).drawnWith);
    }

    [Fact]
    public void TechnicolorSendsInvertedExposureAndBalance()
    {
        Material m = Render<CC_Technicolor>(e => { e.exposure = 6f; e.balance = new Vector3(0.1f, 0.2f, 0.5f); }).drawnWith;
        Assert.Equal(2f, m.GetFloat("_Exposure"));
        Vector4 balance = m.GetVector("_Balance");
        // A balance of 0.1, 0.2, 0.5 comes back as 0.9, 0.8, 0.5, which is one minus each.
        Assert.Equal((0.9f, 0.8f, 0.5f), (balance.x, balance.y, balance.z));
        Assert.Equal(0.5f, m.GetFloat("_Amount"));
    }

    [Fact]
    public void WhiteBalanceDrawsWithTheModeAsPass()
    {
        RenderTexture d = Render<CC_WhiteBalance>(e => { e.mode = 0; e.white = new Color(0.7f, 0.6f, 0.5f); });
        Assert.Equal(0, d.pass);
        Assert.Equal(new Color(0.7f, 0.6f, 0.5f), d.drawnWith.GetColor("_White"));
    }

    [Fact]
    public void WiggleTimerGrowsBySpeedPerSecondOnlyWithAutoTimer()
    {
        Material m = Render<CC_Wiggle>(e => e.speed = 2f).drawnWith;
        // One engine step is expected to advance the timer by the speed times 0.02 seconds,
        // compared to five decimal places.
        Assert.Equal(2f * 0.02f, m.GetFloat("_Timer"), 5);
        Assert.Equal(12f, m.GetFloat("_Scale"));
        Assert.Equal(0f, Render<CC_Wiggle>(e => e.autoTimer = false).drawnWith.GetFloat("_Timer"));
    }
}
