/*
 * Empty component with no fields or behaviour, so adding it to an object changes nothing.
 */
using UnityEngine;

public class EditorLookAt : MonoBehaviour
{

}
