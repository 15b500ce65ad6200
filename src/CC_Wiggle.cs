using UnityEngine;

[AddComponentMenu("Colorful/Wiggle")]
[ExecuteInEditMode]
public class CC_Wiggle : CC_Base
{
	/// <summary>
	/// Phase sent to the shader. With autoTimer on it grows by speed per second; otherwise it
	/// changes only when set from outside.
	/// </summary>
	public float timer = 0.0f;

	// the speed of the time variable iteration
	public float speed = 1.0f;

	// the scale that the texture is scrolled
	public float scale = 12.0f;

	// should the effect automate the timer var using delta time
	public bool autoTimer = true;

	protected virtual void Update ()
	{
		if (autoTimer)
		{
			timer += speed * Time.deltaTime;
		}
	}

	protected virtual void OnRenderImage (RenderTexture source, RenderTexture destination)
	{ 
		material.SetFloat("_Timer", timer);
		material.SetFloat ("_Scale", scale) ; 

		Graphics.Blit(source, destination, material);
	}
}
