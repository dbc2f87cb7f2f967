using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// Frames each object as a 4-byte length prefix followed by the DataContract XML body. One
    /// serializer instance serves both writing and parsing, and syncRoot keeps those calls one at a
    /// time.
    /// </summary>
    internal class RpcSerializer
    {
        private DataContractSerializer serializer;
        private object syncRoot = new object();

        public RpcSerializer()
        {
            // The root type is object, so only types returned by GetKnownTypes can be written or
            // read, and both peers must list the same contract names.
            serializer = new DataContractSerializer(typeof(object), GetKnownTypes());
        }

        /// <summary>
        /// The result is a 4-byte prefix plus the body, so a 300-byte body gives a 304-byte array.
        /// A null argument throws instead of sending an empty frame.
        /// </summary>
        public byte[] SerializeWithLengthPrefix(object o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            using (var ms = new MemoryStream())
            {
                // Reserve 4 bytes for serialized object length
                ms.Seek(4, SeekOrigin.Current);

                // Serialize
                lock (syncRoot)
                {
                    serializer.WriteObject(ms, o);
                }

                // Calculate how many bytes have been written by the serializer
                var position = ms.Position;
                var dataSize = position - 4;

                // Write serialized object length
                ms.Seek(0, SeekOrigin.Begin);
                // GetBytes on the long yields 8 bytes and only the first 4 are kept. ParseMessages
                // reads those 4 as little-endian, so 300 travels as 2C 01 00 00.
                ms.Write(BitConverter.GetBytes(dataSize), 0, 4);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// State carries a partial prefix or body between calls, so a message may be split across
        /// several data arrays. The handler runs on the calling thread once per completed message,
        /// and state is reset after each one.
        /// </summary>
        internal void ParseMessages(byte[] data, ReceiveState state, Action<object> messageHandler)
        {
            // Buffer that contains received data
            int dataPos = 0;
            int dataLen = data.Length;
            
            // Do parsing
            while (dataPos < dataLen)
            {
                if (!state.MessageSize.HasValue)
                {
                    // Read 4-byte message size prefix

                    int sizeReadLen = Math.Min(dataLen, 4 - state.MessageSizeBuffer.Count);

                    state.MessageSizeBuffer.AddRange(data.Skip(dataPos).Take(sizeReadLen));

                    // Continue if we're done reading
                    if (state.MessageSizeBuffer.Count == 4)
                    {
                        var sizeBytes = state.MessageSizeBuffer.ToArray();
                        // Little-endian decode: bytes 2C 01 00 00 give 0x12C = 300.
                        state.MessageSize = (uint)sizeBytes[0] | ((uint)sizeBytes[1]) << 8 | ((uint)sizeBytes[2]) << 16 | ((uint)sizeBytes[3]) << 24;
                        // Emptied so the next message's prefix starts from zero bytes.
                        state.MessageSizeBuffer.Clear();
                    }

                    // Proceed with the remaining data
                    dataPos += sizeReadLen;
                }
                else if (state.MessageSize.Value != 0)
                {
                    // Attempt to read specified number of bytes
                    int msgReadLen = (int)Math.Min(dataLen, state.MessageSize.Value - state.MessageBuffer.Length);

                    // Read bytes
                    var msgBytes = data.Skip(dataPos).Take(msgReadLen).ToArray();

                    // Save to buffer
                    state.MessageBuffer.Write(msgBytes, 0, msgBytes.Length);

                    // Check if we have the complete message and can proceed with its deserialization
                    if (state.MessageBuffer.Length == state.MessageSize && state.MessageSize.HasValue)
                    {
                        // Seek to start
                        state.MessageBuffer.Seek(0, SeekOrigin.Begin);

                        // Deserialize message
                        object message;
                        lock (syncRoot)
                        {
                             message = serializer.ReadObject(state.MessageBuffer);
                        }

                        // Invoke message handler
                        messageHandler(message);

                        // Clear state
                        state.Clear();
                    }

                    // Proceed with the remaining data
                    dataPos += msgReadLen;
                }
            }
        }

        /// <summary>
        /// Gets a list of types this serializer can handle
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Serializable types; the object generation's transfer classes (_App, _Request...), which
            // share the assembly on the desktop side, are not on this wire and reuse its contract names
            var serializableTypes = typeof(RpcSerializer)
                .GetTypeInfo()
                .Assembly
                .ExportedTypes
                .Where(t => t.GetTypeInfo().GetCustomAttribute(typeof(DataContractAttribute)) != null && !t.Name.StartsWith("_"));

            foreach (var t in serializableTypes)
            {
                if (!t.IsArray)
                {
                    // Each contract type's array type is registered too, so arrays such as
                    // ScriptOutputTableInfo[] can travel under the object root.
                    yield return t.MakeArrayType();
                }

                yield return t;
            }

            // Built-in types
            yield return typeof(bool[]);
            yield return typeof(byte[]);
            yield return typeof(char[]);
            yield return typeof(DateTime[]);
            yield return typeof(decimal[]);
            yield return typeof(double[]);
            yield return typeof(Guid[]);
            yield return typeof(short[]);
            yield return typeof(int[]);
            yield return typeof(long[]);
            yield return typeof(sbyte[]);
            yield return typeof(float[]);
            yield return typeof(string[]);
            yield return typeof(TimeSpan[]);
            yield return typeof(ushort[]);
            yield return typeof(uint[]);
            yield return typeof(ulong[]);
            // object[] lets mixed-type argument lists pass as one value.
            yield return typeof(object[]);
        }
    }
}
