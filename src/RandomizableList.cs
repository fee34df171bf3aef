/*
 * Doubly linked list of values that can be reordered at random in place and read in order through
 * a cursor: Setup or Append fill it, ResetPosition puts the cursor at the head, and HasNext and
 * Next walk it.
 */
using System;

public class RandomizableList<T>
{
	internal class Node
	{
		internal int id;
		internal Node prev;
		internal Node next;
		internal T value;
	}

	Node first = null;
	Node last = null;

	Node current = null;

	int numNodes = 0;

	public void Setup (T[] values) {
		first = null;
		last = null;

		for (int i = 0; i < values.Length; ++i) {
			Node node = new Node();
			node.id = i;
			node.value = values[i];
			AddNode(node);
		}

		numNodes = values.Length;
	}

	public void Append (T[] values) {
		for (int i = 0; i < values.Length; ++i) {
			Node node = new Node();
			node.id = i;
			node.value = values[i];
			AddNode(node);
		}

		numNodes += values.Length;
	}

	public void ResetPosition () {
		current = first;
	}

	public bool HasNext () {
		return current != null;
	}

	public T Next () {
		if (current != null) {
			var ret = current.value;
			current = current.next;
			return ret;
		} else {
			throw new Exception("No next node available");
		}
	}

	public void Shuffle () {
		// Fewer than two nodes leaves the order alone, which also keeps first.next from being read
		// on an empty list.
		if (numNodes < 2) {
			return;
		}

		Node node = first.next;
		// Next is captured before relinking; a visited node that is not the current head or tail
		// goes to the front or back on a coin flip. The cursor is not moved;
		// ShuffleAndResetPosition resets it.
		while (node != null)
		{
			Node next = node.next;

			if (node != first && node != last) {
				var moveFirst = UnityEngine.Random.Range(0, 2) == 1;
				if (moveFirst) {
					MoveFirst(node);
				} else {
					MoveLast(node);
				}
			}

			node = next;
		}
	}

	public void ShuffleAndResetPosition () {
		Shuffle();
		ResetPosition();
	}

	public int Count {
		get {
			return numNodes;
		}
	}

	void AddNode (Node n) {
		if (first == null) {
			first = n;
			last = n;
		} else {
			n.prev = last;
			n.next = null;
			last.next = n;
			last = n;
		}
	}

	/// <summary>
	/// Expects n to be neither first nor last, since unlinking does not update those fields.
	/// </summary>
	void MoveFirst (Node n) {
		if (n.prev != null) {
			n.prev.next = n.next;
		}
		if (n.next != null) {
			n.next.prev = n.prev;
		}

		n.next = first;
		n.prev = null;
		first.prev = n;
		first = n;
	}

	void MoveLast (Node n) {
		if (n.prev != null) {
			n.prev.next = n.next;
		}
		if (n.next != null) {
			n.next.prev = n.prev;
		}

		n.prev = last;
		n.next = null;
		last.next = n;
		last = n;
	}
}
