using System.Collections.Generic;
using System.IO;

namespace FirstFloor.XamlSpy.Networking
{
	/// <summary>
	/// State of overlapped asynchronous TCP reception.
	/// </summary>
	class ReceiveState
	{
		private uint? messageSize;

		/// <summary>
		/// Gets or sets message size. Null if size is not yet received (parsed from header).
		/// </summary>
		/// <remarks>
		/// Just assume potentially any size is legal; that is don't bother checking against "magic number" kind of stuff.
		/// </remarks>
		public uint? MessageSize
		{
			get { return this.messageSize; }
			set { this.messageSize = value; }
		}

		private List<byte> messageSizeBuffer = new List<byte>();

		/// <summary>
		/// Gets buffer for collecting message size i.e. message "header"
		/// </summary>
		public List<byte> MessageSizeBuffer
		{
			get { return messageSizeBuffer; }
		}

		private MemoryStream messageBuffer = new MemoryStream();

		/// <summary>
		/// Gets buffer for collecting message body.
		/// </summary>
		public MemoryStream MessageBuffer
		{
			get { return messageBuffer; }
		}

		/// <summary>
		/// Clears all buffers to prepare for next message.
		/// </summary>
		public void Clear()
		{
			// The size, header and body are reset together so a reconnect never resumes a
			// half-parsed message from the previous connection.
			this.messageSize = null;
			this.messageSizeBuffer.Clear();
			// The body stream is disposed and replaced, so a reference to the old MessageBuffer
			// must not be used after Clear.
			this.messageBuffer.Dispose();
			this.messageBuffer = new MemoryStream();
		}
	}
}
