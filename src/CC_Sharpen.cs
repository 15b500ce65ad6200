/*
 * Blits the image through the material with strength, clamp and the size of one screen pixel; a
 * strength of exactly zero copies the frame unchanged.
 */
using UnityEngine;

[AddComponentMenu("Colorful/Sharpen")]
[ExecuteInEditMode]
public class CC_Sharpen : CC_Base
{
	[Range(0.0f,5.0f)] public float strength = 0.6f;

	[Range(0.0f,1.0f)] public float clamp = 0.05f;

  protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if (strength == 0.0f)
		{
			Graphics.Blit(source, destination);
			return;
		}

		// Pixel offsets come from the screen size, not the source texture: a width of 1920 gives
		// 1/1920, about 0.00052.
		material.SetFloat("_PX", 1.0f / Screen.width);
		material.SetFloat("_PY", 1.0f / Screen.height);
		material.SetFloat("_Strength", strength);
		material.SetFloat("_Clamp", clamp);
		Graphics.Blit(source, destination, material);
	}
}
