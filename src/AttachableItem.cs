/*
 * Reparents this object under the first AttachNode whose ItemCategory matches, searching the
 * parent and all its active descendants. The object then takes that node's position and rotation
 * exactly, because its local offset and local rotation are both reset.
 */
using UnityEngine;

public class AttachableItem : MonoBehaviour {
	
    public void Attach ( GameObject parent, ItemCategory category ) {
        Debug.Log ( "Attach " + gameObject.name + " to " + parent.gameObject.name + " with itemcategory:" + category.ToString () );
        AttachNode[] attachNodes = parent.GetComponentsInChildren<AttachNode> ();
        AttachNode attachNode = null;
        if ( attachNodes != null ) {
            for (int i=0; i<attachNodes.Length; i++ ) {
                // The first match in GetComponentsInChildren order wins, and any later nodes with
                // the same category are ignored.
                if ( attachNodes[i].ItemCategory == category ) {
                    attachNode = attachNodes[i];
                    break;
                }
            }
        }
        Debug.Log ( "Found AttachNode:" + attachNode.gameObject.name + " located on parent:" + attachNode.transform.parent.gameObject.name );
        transform.parent = attachNode.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        Debug.Log ( "Attach completed!" );
    }
}
