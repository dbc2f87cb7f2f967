using System.Collections.Generic;
using System.IO;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// State object for receiving data synchronously or asynchronously.
    /// </summary>
    internal class ReceiveState
    {
        /// <summary>
        /// Null until the length prefix has been fully read. After that it holds the expected body
        /// length.
        /// </summary>
        private uint? messageSize;
        /// <summary>
        /// Collects the length prefix bytes, which may arrive split across several reads.
        /// </summary>
        private List<byte> messageSizeBuffer = new List<byte>();
        private MemoryStream messageBuffer = new MemoryStream();

        /// <summary>
        /// Gets or sets the size of the message.
        /// </summary>
        /// <value>The size of the message.</value>
        public uint? MessageSize { get { return messageSize; } set { messageSize = value; } }

        /// <summary>
        /// Gets the buffer for message size.
        /// </summary>
        public List<byte> MessageSizeBuffer { get { return messageSizeBuffer; } }

        /// <summary>
        /// Gets the buffer for received message.
        /// </summary>
        public MemoryStream MessageBuffer { get { return messageBuffer; } }

        /// <summary>
        /// Resets the size of the message and clears the message buffer.
        /// </summary>
        public void Clear()
        {
            messageSize = null;
            messageSizeBuffer.Clear();
            // The stream is disposed and replaced rather than reset, so callers holding the old
            // MessageBuffer see a disposed stream.
            messageBuffer.Dispose();
            messageBuffer = new MemoryStream();
        }
    }
}
