/*
 * Suppresses hover feedback while this component is disabled, otherwise acting as UIButton.
 */
using UnityEngine;

public class UIButtonActivatable : UIButton
{
    public override void Highlight()
    {
        if (!enabled)
        {
            return;
        }
        base.Highlight();
    }
}
