using System;
using System.Collections.Generic;

/// <summary>
/// The bytes waiting to be sent on one connection, in the order they were queued. Not thread-safe:
/// SocketConnection guards it with its own lock.
/// </summary>
internal sealed class SendQueue
{
	private readonly Queue<byte[]> _items = new Queue<byte[]>();

	/// <summary>
	/// How much of the first item has already been taken.
	/// </summary>
	private int _offset;

	public void Enqueue(byte[] data)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		if (data.Length > 0)
		{
			_items.Enqueue(data);
		}
	}

	/// <summary>
	/// Copies as many queued bytes as fit into the buffer, across items, and returns how many; 0
	/// when the queue is empty.
	/// </summary>
	public int Dequeue(byte[] buffer)
	{
		int count = 0;
		while (count < buffer.Length && _items.Count > 0)
		{
			byte[] item = _items.Peek();
			int length = Math.Min(item.Length - _offset, buffer.Length - count);
			Array.Copy(item, _offset, buffer, count, length);
			count += length;
			_offset += length;
			if (_offset == item.Length)
			{
				_items.Dequeue();
				_offset = 0;
			}
		}
		return count;
	}

	public void Clear()
	{
		_items.Clear();
		_offset = 0;
	}
}
