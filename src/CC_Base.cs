using UnityEngine;

/// <summary>
/// Base of the image effects: the material is made from the shader the first time it is asked
/// for and kept.
/// </summary>
public class CC_Base : MonoBehaviour
{
	public Shader shader;

	private Material _material;

	public Material material
	{
		get
		{
			if (_material == null)
			{
				_material = new Material(shader);
			}
			return _material;
		}
	}

	protected bool IsLinear ()
	{
		return QualitySettings.activeColorSpace == ColorSpace.Linear;
	}
}
