using UnityEngine;

/// <summary>
/// Something the fire hose's water acts on; WaterCollision calls it with the water drop's
/// collision and the drop.
/// </summary>
public interface IWaterInteractable
{
	void OnWaterCollision(Collision collision, GameObject waterDrop);
}
