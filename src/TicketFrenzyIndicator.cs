/*
 * Its Start and Update callbacks run but do nothing.
 */
using UnityEngine;

public class TicketFrenzyIndicator : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
