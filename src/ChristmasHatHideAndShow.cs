/*
 * Active only during December by the device's local clock, checked once.
 */
using System;
using UnityEngine;

public class ChristmasHatHideAndShow : MonoBehaviour
{
	private void Awake()
	{
		int month = DateTime.Now.Month;
		if (month != 12)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
	}
}
