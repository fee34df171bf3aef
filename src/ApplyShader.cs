/*
 * Keeps a render texture that builds up over repeated shader passes. On start it fills the texture
 * from one randomly chosen initial texture. On each click that hits the "Dragon" layer within 10
 * units straight ahead of the main camera, it passes the hit's texture coordinate to the material
 * as "_SplatterPoint" and runs the shader once more.
 */
using UnityEngine;
using EvbeDex;

public class ApplyShader : MonoBehaviour {

    public Material shaderMaterial;

    public RenderTexture texture;
    private RenderTexture buffer;
	public Texture[] rndInitials;

    public void UpdateTexture()
    {
        // The pass renders into a separate buffer of the same size and format and is then copied
        // back, so each pass reads the previous result and the new state ends up in texture.
        Graphics.Blit (texture, buffer, shaderMaterial);
        Graphics.Blit (buffer, texture);

        Debug.Log ("Update Texture");
    }

	void Start () {

        texture.DiscardContents ();
        buffer = new RenderTexture(texture.width, texture.height, texture.depth, texture.format);

		// The integer overload of Random.Range excludes the upper bound, so the index stays inside
		// rndInitials.
		int rnd = Random.Range (0, rndInitials.Length);

		Graphics.Blit (rndInitials[rnd], texture);
        Graphics.Blit(texture, buffer);
    }

    void OnDestroy () {
        Destroy (buffer);
    }
	
	// Update is called once per frame
	void Update () {

		RaycastHit hit;

		if ((SingleInstanceBehavior<GarteTro>.Instance).ButtonWasPressed (GarteTro.Button.Click)) {
			if (Physics.Raycast (new Ray (Camera.main.transform.position, Camera.main.transform.forward), out hit, 10, (1 << LayerMask.NameToLayer ("Dragon")))) {

				Debug.Log ("hit: " + hit.textureCoord.x + ", " + hit.textureCoord.y);
                
                shaderMaterial.SetVector("_SplatterPoint", hit.textureCoord);

                UpdateTexture();
            }
		}
	
	}

}
