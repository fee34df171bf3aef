/*
 * Scrolls a texture on this object's renderer by adding uvAnimationRate times frame time to an
 * offset each Update and writing it to the named texture property. The default rate (1, 0) moves
 * the texture one full width per second horizontally. Start takes the renderer's material, so a
 * Renderer must be on the same object.
 */
using UnityEngine;

/// <summary>
/// Animates dust by scrolling the texture offset of the renderer's material.
/// </summary>
public class GodRayDust : MonoBehaviour
{	
	/// <summary>
	/// The index of the material that is going to be affected.
	/// </summary>
	public int materialIndex = 0;

	/// <summary>
	/// Renderer.material gives this renderer its own material instance, so other objects with the
	/// same material do not scroll.
	/// </summary>
	private Material mat;

	/// <summary>
	/// Defines how quickly the uvs should be animated.
	/// </summary>
	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);		
	
	/// <summary>
	/// The name of the texture to be animated.
	/// </summary>
	public string textureName = "_MainTex";

	private Vector2 uvOffset = Vector2.zero;
	
	void Start ()
	{
		var curRenderer = GetComponent<Renderer>();
		// store the reference to the material that is going to be changed
		mat = curRenderer.material;
	}
	
	void Update ()
	{
		// animate the uv (which is then sent to the shader)
		uvOffset += uvAnimationRate * Time.deltaTime;
		
		// apply the value to the shader
		mat.SetTextureOffset(textureName, uvOffset);
	}
}
