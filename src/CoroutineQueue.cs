/*
 * Runs queued coroutines strictly one at a time: AddCoroutine enqueues them, and Update starts the
 * next only after the previous wrapper has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoroutineQueue : MonoBehaviour
{
	private const int DEFAULT_CAPACITY = 10;
	private IEnumerator currentCoroutine = null;
	private Queue<IEnumerator> queue = new Queue<IEnumerator>(DEFAULT_CAPACITY);
	
	public void AddCoroutine(IEnumerator newCoroutine)
	{
		queue.Enqueue(newCoroutine);
	}
	
	void Update()
	{
		if (currentCoroutine == null && queue.Count > 0)
		{
			IEnumerator requestedCoroutine = queue.Dequeue();
			StartCoroutine(CoroutineWrapper(requestedCoroutine));
		}
	}
	
	IEnumerator CoroutineWrapper(IEnumerator requestedCoroutine)
	{
		currentCoroutine = requestedCoroutine;
		// Yielding the enumerator runs it as a nested coroutine, so the reset below waits until it
		// completes.
		yield return currentCoroutine;
		currentCoroutine = null;
	}
}
