/*
 * Runs the camera image through the material with an _Amount strength; an amount of exactly zero
 * skips the material and copies the frame unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Negative")]
public class CC_Negative : CC_Base
{
	[Range(0.0f,1.0f)] public float amount = 1.0f;

	protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{ 
		if (amount == 0.0f)
		{
			Graphics.Blit(source, destination);
			return;
		}

		material.SetFloat("_Amount", amount);
		Graphics.Blit(source, destination, material);
	}
}
