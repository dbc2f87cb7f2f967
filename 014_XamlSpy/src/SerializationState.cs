/*
 * Holds the working state of one serialization pass: an optional checksum, a byte list and a
 * MemoryStream buffer. Reset disposes the stream and replaces it, so a buffer fetched earlier must
 * not be used after Reset.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class SerializationState
{
	private uint? checksum;

	private readonly List<byte> pendingBytes = new List<byte>();

	private MemoryStream buffer = new MemoryStream();

	public uint? GetChecksum()
	{
		return checksum;
	}

	public void SetChecksum(uint? value)
	{
		checksum = value;
	}

	public List<byte> GetPendingBytes()
	{
		return pendingBytes;
	}

	public MemoryStream GetMemoryBuffer()
	{
		return buffer;
	}

	public void Reset()
	{
		checksum = null;
		pendingBytes.Clear();
		buffer.Dispose();
		buffer = new MemoryStream();
	}
}
