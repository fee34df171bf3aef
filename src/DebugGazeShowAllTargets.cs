/*
 * When selected through the crosshair, this stops the WaveManager and raises or lowers every
 * WaveTarget under it whose type matches, skipping targets already up or down.
 */
using UnityEngine;

public class DebugGazeShowAllTargets : CrosshairInteractable
{
	private enum Action
	{
		PopUp,
		PopDown
	}
	
	[SerializeField] WaveTarget.Type targetType;
	[SerializeField] Action action;
	
	public override void OnSelect()
	{
		var manager = FindObjectOfType<WaveManager>();
		
		//Prevent further spawning
		manager.enabled = false;
		
		// Passing true includes inactive targets, so hidden ones are found too.
		var targets = manager.GetComponentsInChildren<WaveTarget>(true);
		foreach (var target in targets)
		{
			if (target.GetTargetType() == targetType)
			{
				switch(action)
				{
					case Action.PopUp:
						{
							if (!target.TargetIsRaised)
								target.PopUpTarget();
							break;
						}
					case Action.PopDown:
						{
							if (target.TargetIsRaised)
								target.PopDownTarget();
							break;
						}
				}
			}
		}
	}
}
