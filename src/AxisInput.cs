using UnityEngine;

/*
 * NOTES
 * This base class makes sure that the Update() method is always running and
 * passing the axis values on each frame to the inheriting classes.
 */
public abstract class AxisInput : MonoBehaviour
{
  #region unity events
  private void Update() 
  {
    float leftXAxis1    = Input.GetAxis("Oculus_GearVR_LThumbstickX");
    float leftYAxis1    = Input.GetAxis("Oculus_GearVR_LThumbstickY");
    float rightXAxis1   = Input.GetAxis("Oculus_GearVR_RThumbstickX");
    float rightYAxis1   = Input.GetAxis("Oculus_GearVR_RThumbstickY");

    AxisValues(leftXAxis1, leftYAxis1, rightXAxis1, rightYAxis1);
  }
  #endregion

  #region interface
  /**
  * Can be overwritten by inheriting classes
  */
  public virtual void AxisValues(float leftXAxis, float leftYAxis, float rightXAxis, float rightYAxis)
  {

  }
  #endregion
}
