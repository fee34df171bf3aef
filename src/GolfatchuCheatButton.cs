/*
 * Sets the shared GolfatchuMenuButton.isCheating flag when clicked; Awake destroys its own
 * GameObject immediately.
 */
using UnityEngine;

public class GolfatchuCheatButton : GolfatchuButton {

	public void Awake()
    {
        DestroyImmediate(gameObject);
    }

    public override void OnClick()
    {
        GolfatchuMenuButton.isCheating = true;
    }
}
