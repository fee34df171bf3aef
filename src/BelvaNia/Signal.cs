/*
 * Raises game events either later, by handing the signal and any argument to the queue, or at
 * once, by invoking listeners. DeserializeAndDispatch delivers immediately after reading the
 * argument from the stream.
 */
using System;
using System.IO;
using UnityEngine;

namespace BelvaNia
{
	public class Signal : SignalBase
	{
		public delegate void EventHandler();
		public event EventHandler Dispatched;

		public Signal (ushort id, IQueue queue) : base(id, queue)
		{
		}
		
		public void Dispatch()
		{
			queue.Add(this);
		}
		
		public void DispatchImmediately()
		{
			// An event with no subscribers is null, so this check skips invocation instead of
			// throwing.
			if (Dispatched != null)
			{
				Dispatched();
			}
		}
		
		public override void DeserializeAndDispatch(Stream eventStream)
		{
			// Reads nothing from the stream, so its position is left unchanged.
			DispatchImmediately();
		}
	}
	

	public class Signal<T1> : SignalBase
	{
		public delegate void EventHandler(T1 arg1);
		public event EventHandler Dispatched;

		public Signal (ushort id, IQueue queue) : base(id, queue)
		{
		}
		
		public void Dispatch(T1 arg1)
		{
			queue.Add(this, arg1);
		}
		
		public void DispatchImmediately(T1 arg1)
		{
			if (Dispatched != null)
			{
				Dispatched(arg1);
			}
		}

		public override void DeserializeAndDispatch(Stream eventStream)
		{
			T1 arg1;
			// The argument is read before any listener runs, which advances the stream.
			Serializer<T1>.P.Read(eventStream, out arg1);

			DispatchImmediately(arg1);
		}
	}
	
	
}
