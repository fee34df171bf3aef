/*
 * Each frame sets the alpha of the listed materials from the camera's distance: 0 nearer than
 * nearDistance, 1 beyond farDistance, and linear in between. With near 2 and far 4, a distance of
 * 3 gives 0.5. The materials are changed directly, so every renderer using them fades too.
 */
using System.Collections.Generic;
using UnityEngine;


public class FadeGeometryByCameraDistance : MonoBehaviour
{
	public Transform cameraTransform;
	public List<Material> affectedMaterials;
	
	public float nearDistance = 0.0f;
	public float farDistance = 0.0f;
	
	/// <summary>
	/// With both distances left at 0, any positive distance gives alpha 1.
	/// </summary>
	void Update ()
	{
		float cameraDistance = (cameraTransform.position - transform.position).magnitude;
		
		float alpha = 1.0f;

		if (cameraDistance < nearDistance)
		{
			alpha = 0.0f;
		}
		else if (cameraDistance > farDistance)
		{
			alpha = 1.0f;
		}
		else
		{
			alpha = (cameraDistance - nearDistance) / (farDistance - nearDistance);
		}
	
		for (int i=0; i<affectedMaterials.Count; ++i)
		{
			Color c = affectedMaterials[i].color;
			// Only alpha changes; the RGB of each material's colour is kept.
			affectedMaterials[i].color = new Vector4(c.r, c.g, c.b, alpha);
		}
	}
}
