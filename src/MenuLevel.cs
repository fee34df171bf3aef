using UnityEngine;

/// <summary>
/// One level of a HierarchicalMenu: its children hold the level's items.
/// </summary>
public class MenuLevel : MonoBehaviour
{
}
