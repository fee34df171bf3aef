/*
 * A Unity component that keeps one static counter shared by all instances and one integer per
 * instance.
 */
using UnityEngine;


namespace EvbeDex
{
	public class MeasurePoint : MonoBehaviour {
		private static int nextNumber;
		private int number;
	}
}
