/*
 * Returns strings kept in an embedded resource, looked up by integer id. GetString checks
 * StringCache under a lock and otherwise calls Decode. On first use, Decode opens the resource
 * through BinaryResourceReader, reads header settings, and builds a session key from seed, a tick
 * count and a seeded integer sequence. Each lookup maps the id and key to a stream position and
 * reads a flags word and a payload. It XORs the payload with a byte stream from a linear
 * congruential generator, optionally expands it with Decompress, and reads it as single-byte or
 * UTF-16 text. Results are interned and cached unless a flag says otherwise.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class ResourceStringDecoder
{
	/// <summary>
	/// Mixed by call-stack checks in Decode and by callerFlags. Particular values make Decode
	/// return a fixed string, pick the decoding branch and the public key token step, or replace
	/// the result with a formatted number.
	/// </summary>
	private static int state;

	/// <summary>
	/// Created on the first Decode and set back to null once the cache reaches a certain count. The
	/// next miss then reopens the resource and rebuilds the key.
	/// </summary>
	private static BinaryResourceReader reader;

	/// <summary>
	/// Set in the static constructor from the type that declares the calling frame. Without the
	/// OwnAssembly bit, Decode overwrites state with a constant.
	/// </summary>
	private static CallerFlags callerFlags;

	private static StringCache cache;

	/// <summary>
	/// Null when the assembly has no token or an empty one.
	/// </summary>
	private static byte[] publicKeyToken;

	/// <summary>
	/// Added to by the static constructor, then used and zeroed when Decode builds the session key,
	/// so it contributes only to the first key.
	/// </summary>
	private static int seed;

	/// <summary>
	/// Session key kept between lookups. It also supplies the bytes that unmask per-record headers.
	/// </summary>
	private static int key;

	/// <summary>
	/// Read once when the resource's leading length is non-zero, then used as the header for every
	/// record.
	/// </summary>
	private static byte[] sharedHeader;

	/// <summary>
	/// Used only when there is no shared header. A value of -1 means each record stores its own
	/// header length.
	/// </summary>
	private static short headerLength;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ResourceStringDecoder()
	{
		int mixA = -341956757;
		int mixB = -1058545358 ^ mixA;
		cache = new StringCache(387444556 - mixA ^ mixB);
		int depth = 1;
		StackTrace trace = new StackTrace(depth, false);
		depth--;
		StackFrame frame = trace.GetFrame(depth);
		int value = -((-1858710192 + mixA - mixB) + 3) ^ (1 - (-1385561297 - mixA + mixB));
		MethodBase method = frame == null ? null : frame.GetMethod();
		if (frame != null)
		{
			value ^= -((mixA + -627174855 ^ mixB) + 3);
		}
		Type callerType = method == null ? null : method.DeclaringType;
		if (callerType == typeof(RuntimeMethodHandle))
		{
			callerFlags |= CallerFlags.RuntimeCaller;
			value ^= (mixA ^ -1058541845) - mixB + depth;
		}
		else if (callerType == null)
		{
			callerFlags |= CallerFlags.NoCaller;
			value ^= -((-1071329143 - mixA ^ mixB) + 3);
		}
		else if (callerType.Assembly != typeof(ResourceStringDecoder).Assembly)
		{
			value ^= (-1120264663 ^ mixA) - mixB;
			callerFlags |= CallerFlags.OtherAssembly;
		}
		else
		{
			callerFlags = CallerFlags.OwnAssembly | callerFlags;
			value ^= 1 - (-1071381713 - mixA + mixB) - depth;
		}
		seed += value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		string result;
		// The lock covers both the cache and all of Decode, which changes shared static fields and
		// the stream position.
		lock (cache)
		{
			result = cache.GetValue(id);
			if (result == null)
			{
				result = Decode(id);
			}
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decode(int id)
	{
		int mixA = 480095201;
		int mixB = mixA ^ 122251040;
		bool checkCache = false;
		// Loops only when a record redirects to another id. The next pass first checks the cache
		// for that id.
		while (true)
		{
			if (checkCache)
			{
				string cached = cache.GetValue(id);
				if (cached != null)
				{
					return cached;
				}
			}
			int sessionKey;
			// Runs on the first call, or after the reader was dropped. It builds the resource name
			// two UTF-16 characters per integer, from the high and low 16 bits, opens the stream,
			// and derives the session key.
			if (reader == null)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				state |= mixA + -11553950 - mixB;
				StringBuilder resourceName = new StringBuilder();
				int pair = mixA ^ 658720546 ^ mixB;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = 524173545 + mixA - mixB;
				resourceName.Append((char)pair).Append((char)(pair >> 16));
				pair = (414251172 ^ mixA) + mixB;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = 1484429482 - mixA - mixB;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = (413726882 ^ mixA) + mixB;
				resourceName.Append((char)pair).Append((char)(pair >> 16));
				pair = 1484429481 - mixA - mixB;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				pair = mixA ^ 658589479 ^ mixB;
				resourceName.Append((char)(pair >> 16)).Append((char)pair);
				Stream resource = assembly.GetManifestResourceStream(resourceName.ToString());

				int skip = 2;
				// Looks at a frame further up the stack. The checks below change state depending
				// on whether the frame exists and what its declaring type is.
				StackTrace trace = new StackTrace(skip, false);
				state ^= mixA + -13157850 - mixB | skip;
				skip -= 2;
				StackFrame frame = trace.GetFrame(skip);
				MethodBase method = frame == null ? null : frame.GetMethod();
				state ^= skip + ((-122251170 ^ mixA) + mixB);
				Type callerType = method == null ? null : method.DeclaringType;
				if (frame == null)
				{
					state ^= 947208275 - mixA ^ mixB;
				}
				bool unexpectedCaller = callerType == typeof(RuntimeMethodHandle);
				state ^= mixA + -947025922 + mixB;
				if (!unexpectedCaller)
				{
					unexpectedCaller = callerType == null;
					if (unexpectedCaller)
					{
						state ^= (121999029 ^ mixA) - mixB;
					}
				}
				if (unexpectedCaller == (trace != null))
				{
					state = 32 ^ state;
				}
				state ^= mixA + -13162042 ^ mixB | skip + 1;

				reader = new BinaryResourceReader(resource);
				// A zero shared length means no shared header follows, and the next Int16 gives
				// headerLength instead.
				short sharedLength = (short)(reader.ReadInt16() ^ (short)(-((122218622 ^ mixA) - mixB + 4)));
				if (sharedLength == 0)
				{
					headerLength = (short)(reader.ReadInt16() ^ (short)(-((947038859 - mixA ^ mixB) + 3)));
				}
				else
				{
					sharedHeader = reader.ReadBytes(sharedLength);
				}

				AssemblyName assemblyName;
				// If GetName throws, the name is rebuilt from FullName so the public key token can
				// still be read.
				try
				{
					assemblyName = assembly.GetName();
				}
				catch
				{
					assemblyName = new AssemblyName(assembly.FullName);
				}
				publicKeyToken = assemblyName.GetPublicKeyToken();
				if (publicKeyToken != null && publicKeyToken.Length == 0)
				{
					publicKeyToken = null;
				}

				// The key mixes seed, the low 32 bits of the tick count, and a value folded from
				// every element of an integer sequence seeded from them.
				sessionKey = seed;
				seed = 0;
				long ticks = TickCounter.aje();
				sessionKey ^= (int)(uint)ticks;
				sessionKey ^= mixA + 1070332273 + mixB;
				int mixed = (2081638098 ^ mixA) - mixB ^ sessionKey;
				int initial = mixed;
				int offset = 0;
				EnumeratorBase<int> sequence = ((SeedableEnumerator<int>)new SeedFactory.SeedState(13164318 - mixA + mixB) { yy = initial }).jg();
				try
				{
					while (((IIntSequence)sequence).no())
					{
						int next = sequence.no();
						mixed ^= next + offset;
						offset += mixed >> 3;
					}
				}
				finally
				{
					// The sequence is released in finally even if iteration throws.
					if (sequence != null)
					{
						sequence.__ndae5be88c49f24f4b64c24d9();
					}
				}
				sessionKey ^= -((mixA + -460706741) ^ mixB);
				int product = (mixA + -13161333 ^ mixB) * mixed % (974767759 - mixA - mixB);
				sessionKey = product + sessionKey;
				state = state & 1215461396 - mixA - mixB ^ (-122231262 ^ mixA) + mixB;
				key = sessionKey;
				if ((callerFlags & CallerFlags.OwnAssembly) == 0)
				{
					state = 947070044 - mixA - mixB;
				}
			}
			else
			{
				sessionKey = key;
			}

			// When state has one particular value, a fixed three-character string is returned
			// without reading the resource.
			if (state == (mixA + -13190246 ^ mixB))
			{
				return new string(new char[] { (char)(13164408 - mixA + mixB), '0', (char)(122251128 ^ mixA ^ mixB) });
			}

			// The record's stream position is the id XORed with the session key and constants, so
			// each id maps to one offset under a given key.
			int position = id ^ 972113264 + mixA + mixB ^ sessionKey;
			position ^= mixA ^ 477335093 ^ mixB;
			reader.GetStream().Position = position;

			byte[] header;
			// The header comes from the shared header, from a fixed per-record length, or from a
			// length stored before each record. A length of zero leaves header null.
			if (sharedHeader != null)
			{
				header = sharedHeader;
			}
			else
			{
				short length;
				if (headerLength == -1)
				{
					length = (short)(reader.ReadInt16() ^ -13188362 + mixA - mixB ^ position);
				}
				else
				{
					length = headerLength;
				}
				if (length == 0)
				{
					header = null;
				}
				else
				{
					header = reader.ReadBytes(length);
					for (int i = 0; i != header.Length; i++)
					{
						// Per-record header bytes are unmasked with the key bytes in rotation:
						// byte i uses key bits from (i & 3) * 8 upward, so i = 5 uses bits 8 to
						// 15.
						header[i] ^= (byte)(key >> ((3 & i) << 3));
					}
				}
			}

			int flags = reader.ReadInt32() ^ position ^ -((-2007507430 - mixA ^ mixB) + 2) ^ sessionKey;
			// One sentinel flags value marks a redirect. The next four bytes, reordered and
			// combined with the key, give another id, and the loop restarts with that id.
			if (flags == (mixA ^ -122251044) + mixB)
			{
				byte[] target = reader.ReadBytes(4);
				id = 2007507430 + mixA ^ mixB ^ sessionKey;
				id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
				checkCache = true;
				continue;
			}

			bool isAnsi = (flags & (-2025232608 ^ mixA) - mixB) != 0;
			bool isCompressed = (flags & 1086906144 - mixA + mixB) != 0;
			bool skipCache = (flags & 523706592 + mixA - mixB) != 0;
			// After the three option bits are read, the remaining bits are the payload length in
			// bytes.
			flags &= 818470687 - mixA ^ mixB;

			byte[] data = reader.ReadBytes(flags);
			byte salt = header[1];
			int dataLength = data.Length;
			// Each output byte is the cipher byte XOR header[1] XOR (previous cipher byte + 3) XOR
			// one generator byte. The previous byte starts from a value derived from the payload
			// length and header[1].
			byte previous = (byte)(11 + dataLength ^ salt + 7);
			uint generator = (header[0] | (uint)header[2] << 8) + ((uint)previous << 3);
			ushort keyStream = 0;
			for (int i = 0; i < dataLength; i++)
			{
				// The generator advances every second byte and gives its two high bytes, lower
				// first: bytes 0 and 1 use bits 16–23 and 24–31 of one step.
				if ((i & 1) == 0)
				{
					generator = generator * (uint)(mixA + -946812069 + mixB) + (uint)((124174437 ^ mixA) - mixB);
					keyStream = (ushort)(generator >> 16);
				}
				byte streamByte = (byte)keyStream;
				keyStream >>= 8;
				byte cipherByte = data[i];
				data[i] = (byte)(cipherByte ^ salt ^ previous + 3 ^ streamByte);
				previous = cipherByte;
			}

			// With state at one particular value, this XORs the payload with the public key token
			// whenever one exists. It cycles through the token's first eight bytes, each rotated
			// left by three bits.
			if (publicKeyToken != null != !(state == (946466856 - mixA ^ mixB)))
			{
				for (int i = 0; i < flags; i++)
				{
					byte tokenByte = publicKeyToken[i & 7];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[i] = (byte)(data[i] ^ tokenByte);
				}
			}

			int mode = state - 12;
			int textLength;
			byte[] text;
			if (!isCompressed)
			{
				textLength = flags;
				text = data;
			}
			else
			{
				// A compressed payload starts with its expanded length in a shuffled byte order,
				// followed by the data for Decompress.
				textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				text = new byte[textLength];
				Decompress(data, 4, text);
			}

			string result;
			// Bytes become chars one-to-one only when the single-byte flag is set and mode has the
			// expected value. Otherwise the bytes are read as UTF-16.
			if (isAnsi && mode == mixA + -945418280 + mixB)
			{
				char[] chars = new char[textLength];
				for (int i = 0; i < textLength; i++)
				{
					chars[i] = (char)text[i];
				}
				result = new string(chars);
			}
			else
			{
				result = Encoding.Unicode.GetString(text, 0, text.Length);
			}

			mode += (122251103 ^ mixA ^ mixB) + (3 & mode) << 5;
			// Unless mode has one particular value, the decoded text is replaced by a number
			// derived from the id and flags, formatted with a one-character format string.
			if (mode != mixA + -11552390 - mixB)
			{
				int number = id + flags ^ (947401370 - mixA ^ mixB) ^ mode & -13163027 + mixA - mixB;
				StringBuilder format = new StringBuilder();
				int formatChar = 122251128 ^ mixA ^ mixB;
				format.Append((char)(byte)formatChar);
				result = number.ToString(format.ToString());
			}

			if (!skipCache)
			{
				// After a redirect, id holds the target id, so the result is cached under that id
				// only.
				result = string.Intern(result);
				cache.Insert(id, result);
				// At a certain entry count, the stream and the decoding material are released. A
				// later miss reopens them.
				if (cache.GetCount() == mixA + -947025642 + mixB)
				{
					reader.CloseStream();
					reader = null;
					sharedHeader = null;
					publicKeyToken = null;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Expands an LZ-style stream. A flag byte governs the next eight items, least significant bit
	/// first. A clear bit copies one literal byte. A set bit reads two bytes giving a count ((first
	/// &gt;&gt; 2) + 3) and a 10-bit distance back into the output. For example, bytes 0x08 0x05
	/// copy 5 bytes starting 5 back. Overlapping copies repeat output, and a distance past the
	/// start stops decoding, leaving the rest of target zero.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target)
	{
		int written = 0;
		int flagBits = 0;
		int mask = 128;
		int length = target.Length;
		while (written < length)
		{
			// The mask starts at 128, so the first shift yields 256 and loads a flag byte before
			// any item is read.
			if ((mask = mask << 1) == 256)
			{
				mask = 1;
				flagBits = source[offset++];
			}
			if ((flagBits & mask) != 0)
			{
				int count = (source[offset] >> 2) + 3;
				int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
				offset += 2;
				int from = written - distance;
				if (from < 0)
				{
					return;
				}
				while (--count >= 0 && written < length)
				{
					target[written++] = target[from++];
				}
			}
			else
			{
				target[written++] = source[offset++];
			}
		}
	}

	[Flags]
	private enum CallerFlags
	{
		None = 0,
		NoCaller = 1,
		OtherAssembly = 2,
		RuntimeCaller = 4,
		OwnAssembly = 16
	}

	/// <summary>
	/// Little-endian reader over the resource stream, with a four-byte scratch buffer for the Int16
	/// and Int32 reads.
	/// </summary>
	private sealed class BinaryResourceReader
	{
		private Stream stream;

		private byte[] buffer;

		public BinaryResourceReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			FillBuffer(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			FillBuffer(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		private void FillBuffer(int count)
		{
			int filled = 0;
			int read;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)read;
				return;
			}
			do
			{
				// Stream.Read may return fewer bytes than asked, so this repeats until count bytes
				// arrive. A zero read throws EndOfStreamException.
				read = stream.Read(buffer, filled, count - filled);
				if (read == 0)
				{
					ThrowEndOfStream();
				}
				filled += read;
			}
			while (filled < count);
		}

		public void CloseStream()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		/// <summary>
		/// A short stream is not an error here: the array is trimmed to the bytes actually read.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] result = new byte[count];
			int total = 0;
			do
			{
				int read = stream.Read(result, total, count);
				if (read == 0)
				{
					break;
				}
				total += read;
				count -= read;
			}
			while (count > 0);
			if (total != result.Length)
			{
				byte[] shortened = new byte[total];
				Buffer.BlockCopy(result, 0, shortened, 0, total);
				result = shortened;
			}
			return result;
		}
	}

	/// <summary>
	/// Open-addressing hash table from int id to string, using linear probing. Its size is a power
	/// of two, so key &amp; (length - 1) picks the start slot, and a null Value marks an empty
	/// slot.
	/// </summary>
	internal sealed class StringCache
	{
		private CacheEntry[] entries;

		private int count;

		public StringCache()
		{
			entries = new CacheEntry[16];
		}

		/// <summary>
		/// Picks the smallest power of two, at least 16, that is not below twice the capacity. For
		/// capacity 20 this means 40, then 64. If the doubling overflows, 16 is used.
		/// </summary>
		public StringCache(int capacity)
		{
			int size = 16;
			capacity <<= 1;
			while (size < capacity && size > 0)
			{
				size <<= 1;
			}
			if (size < 0)
			{
				size = 16;
			}
			entries = new CacheEntry[size];
		}

		public int GetCount()
		{
			return count;
		}

		/// <summary>
		/// Doubles the table and reinserts every entry, recounting them. If the doubled size
		/// overflows, the table stays as it is.
		/// </summary>
		private void Grow()
		{
			CacheEntry[] oldEntries = entries;
			int oldLength = oldEntries.Length;
			int newLength = oldLength * 2;
			if (newLength <= 0)
			{
				return;
			}
			CacheEntry[] newEntries = new CacheEntry[newLength];
			int filled = 0;
			for (int i = 0; i < oldLength; i++)
			{
				string value = oldEntries[i].Value;
				if (value == null)
				{
					continue;
				}
				int entryKey = oldEntries[i].Key;
				int index = entryKey & newLength - 1;
				while (true)
				{
					if (newEntries[index].Value == null)
					{
						newEntries[index].Value = value;
						newEntries[index].Key = entryKey;
						filled++;
						break;
					}
					index++;
					if (index >= newLength)
					{
						index = 0;
					}
				}
			}
			entries = newEntries;
			count = filled;
		}

		public string GetValue(int key)
		{
			CacheEntry[] current = entries;
			int length = current.Length;
			int index = key & length - 1;
			string value = null;
			while (true)
			{
				// Probing ends at the first slot with the key or with no value. Reaching an empty
				// slot counts as a miss and returns null.
				if (current[index].Key == key)
				{
					value = current[index].Value;
					break;
				}
				if (current[index].Value == null)
				{
					break;
				}
				index++;
				if (index >= length)
				{
					index = 0;
				}
			}
			return value;
		}

		public void Insert(int key, string value)
		{
			CacheEntry[] current = entries;
			int length = current.Length;
			int half = length >> 1;
			int index = key & length - 1;
			while (true)
			{
				int entryKey = current[index].Key;
				bool isEmpty = current[index].Value == null;
				if (entryKey == key | isEmpty)
				{
					current[index].Value = value;
					if (isEmpty)
					{
						current[index].Key = key;
						count++;
						// The table grows once more than half its slots are used, so an empty slot
						// always remains to end lookups.
						if (count > half)
						{
							Grow();
						}
					}
					return;
				}
				index++;
				if (index >= length)
				{
					index = 0;
				}
			}
		}

		internal struct CacheEntry
		{
			public int Key;

			public string Value;
		}
	}
}
