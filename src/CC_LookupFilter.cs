/*
 * Blends the camera image through the material using a lookup texture and an amount; with no
 * texture assigned, the frame is copied unchanged. The pass index is 1 when IsLinear() returns
 * true and 0 otherwise.
 */
using UnityEngine;

[AddComponentMenu("Colorful/Lookup Filter (Color Grading)")]
[ExecuteInEditMode]
public class CC_LookupFilter : CC_Base
{
	public Texture lookupTexture;

	[Range(0.0f,1.0f)] public float amount = 1.0f;

	protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{ 
		// fallback
		if (lookupTexture == null)
		{
			Graphics.Blit(source, destination);
			return;
		}

		material.SetTexture("_LookupTex", lookupTexture);
		material.SetFloat("_Amount", amount);
		Graphics.Blit(source, destination, material, IsLinear() ? 1 : 0);
	}
}
