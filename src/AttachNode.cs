/*
 * Exposes the item category set in the inspector as a read-only value.
 */
using UnityEngine;

public class AttachNode : MonoBehaviour
{
	[SerializeField]
	private ItemCategory itemCategory;

	public ItemCategory ItemCategory
	{
		get
		{
			return itemCategory;
		}
	}
}
