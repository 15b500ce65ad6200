/*
 * Blits the image through the material with a reference white color, using mode as the shader pass
 * index.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Colorful/White Balance")]
public class CC_WhiteBalance : CC_Base
{
	public Color white = new Color(0.5f, 0.5f, 0.5f);

	public int mode = 1;
	
	protected virtual void Reset ()
	{
		// The gray default depends on IsLinear(): 0.72974 per channel when it returns true, 0.5
		// otherwise.
		white = IsLinear() ? new Color(0.72974f, 0.72974f, 0.72974f) : new Color(0.5f, 0.5f, 0.5f);
	}
	
	protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{ 
		material.SetColor("_White", white);
		Graphics.Blit(source, destination, material, mode);
	}
}
