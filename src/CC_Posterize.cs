/*
 * Sends the integer level count to the material as a float and blits the image through it every
 * frame, with no bypass case.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Posterize")]
public class CC_Posterize : CC_Base
{
	[Range(2.0f,255.0f)] public int levels = 4;

	protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{ 
		material.SetFloat("_Levels", levels);
		Graphics.Blit(source, destination, material);
	}
}
