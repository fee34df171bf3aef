/*
 * Relays Unity's OnTriggerEnter as TriggerEnter, sending this component, not the collider.
 */
using System;
using UnityEngine;

public class GenericTrigger : MonoBehaviour {

	public event EventHandler TriggerEnter;

	void OnTriggerEnter(Collider other) {
		if(TriggerEnter != null) {
			TriggerEnter(this, System.EventArgs.Empty);
		}
	}
}
