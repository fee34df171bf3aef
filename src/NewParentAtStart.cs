using UnityEngine;

/**
 * Changes the parent of the current object at the start of the object's life
 */
public class NewParentAtStart : MonoBehaviour
{
  #region unity fields

  public Transform parentAtStart;

  #endregion

  #region unity events

  void Start ()
  {
    transform.parent = parentAtStart;
  }
	#endregion
}
