using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using NLog;

internal sealed class CharValue : DataValueBase
{
	private char _charValue;

	public CharValue()
	{
	}

	public char Value()
	{
		return this._charValue;
	}

	public void Value(char value)
	{
		this._charValue = value;
	}

	public override object GetBoxedValue()
	{
		return this.Value();
	}

	public override void SetValue(object value)
	{
		this.Value(Convert.ToChar(value));
	}

	/// <summary>
	/// The number 19 is what the other holders' AssignFrom switches test to recognize a CharValue
	/// before casting to it, so it must not be shared with another holder class.
	/// </summary>
	public override int GetKind()
	{
		return 19;
	}

	/// <summary>
	/// Integer sources are narrowed by explicit casts, which in an unchecked context keep only the
	/// low 16 bits, so a LongValue of 65601 (0x10041) becomes 'A' (0x41). Kinds with no case, such
	/// as a FloatValue (kind 15), reach the default and throw.
	/// </summary>
	public override DataValueBase AssignFrom(DataValueBase source)
	{
		// The tag is copied before the switch, so a source of an unsupported kind still leaves
		// this holder carrying the source's tag when the exception is thrown.
		this.Tag(source.Tag());
		switch (source.GetKind())
		{
		case 23:
			this.Value(Convert.ToChar(((BoolValue)source).Value()));
			break;
		case 18:
			this.Value((char)((IntValue)source).GetValue());
			break;
		case 16:
			this.Value((char)((LongValue)source).Value());
			break;
		case 2:
			this.Value((char)((Int16Value)source).Value());
			break;
		case 5:
			this.Value((char)((SByteValue2)source).Value());
			break;
		case 4:
			// Decimal-to-char casts are checked by the runtime in any context and throw
			// OverflowException for values outside 0 to 65535.
			this.Value((char)((DecimalValue)source).Value());
			break;
		case 22:
			this.Value((char)((UIntValue)source).Value());
			break;
		case 3:
			// The native-pointer value is first cut to int and then to char, so only its low 16
			// bits survive.
			this.Value((char)(int)((NativePointerValue)source).GetValue());
			break;
		case 13:
			this.Value((char)(uint)((NativeUIntValue)source).Value());
			break;
		case 21:
			this.Value(Convert.ToChar(((ByteValue)source).Value()));
			break;
		case 9:
			this.Value((char)((ShortValue)source).Value());
			break;
		case 24:
			this.Value((char)((CharValue2)source).Value());
			break;
		case 19:
			this.Value(((CharValue)source).Value());
			break;
		case 11:
			this.Value(Convert.ToChar((object)((EnumValue)source).Value()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override DataValueBase Clone()
	{
		CharValue clone = new CharValue();
		clone.Value(this._charValue);
		clone.Tag(this.Tag());
		return clone;
	}
}

internal sealed class LongValue : DataValueBase
{
	private long _longValue;

	public LongValue()
	{
	}

	public long Value()
	{
		return this._longValue;
	}

	public void Value(long value)
	{
		this._longValue = value;
	}

	public override object GetBoxedValue()
	{
		return this.Value();
	}

	/// <summary>
	/// ulong, float and double are cast directly instead of going through Convert.ToInt64: the cast
	/// truncates 2.9 to 2 where Convert.ToInt64 would round it to 3, and in an unchecked context an
	/// oversized ulong wraps (UInt64.MaxValue becomes -1) instead of throwing. Convert.ToInt64
	/// handles the remaining types and throws for values it cannot convert.
	/// </summary>
	public override void SetValue(object value)
	{
		if (value is ulong)
		{
			this.Value((long)(ulong)value);
			return;
		}
		if (value is float)
		{
			this.Value((long)(float)value);
			return;
		}
		if (value is double)
		{
			this.Value((long)(double)value);
			return;
		}
		this.Value(Convert.ToInt64(value));
	}

	public override DataValueBase Clone()
	{
		LongValue clone = new LongValue();
		clone.Value(this._longValue);
		clone.Tag(this.Tag());
		return clone;
	}

	public override int GetKind()
	{
		return 16;
	}

	public override DataValueBase AssignFrom(DataValueBase source)
	{
		this.Tag(source.Tag());
		switch (source.GetKind())
		{
		case 23:
			// Convert.ToByte turns false into 0 and true into 1 before widening to long.
			this.Value((long)Convert.ToByte(((BoolValue)source).Value()));
			break;
		case 24:
			this.Value((long)((CharValue2)source).Value());
			break;
		case 2:
			this.Value((long)((Int16Value)source).Value());
			break;
		case 18:
			this.Value((long)((IntValue)source).GetValue());
			break;
		case 9:
			this.Value((long)((ShortValue)source).Value());
			break;
		case 22:
			this.Value((long)((UIntValue)source).Value());
			break;
		case 5:
			this.Value((long)((SByteValue2)source).Value());
			break;
		case 16:
			this.Value(((LongValue)source).Value());
			break;
		case 4:
			this.Value((long)((DecimalValue)source).Value());
			break;
		case 11:
			this.Value(Convert.ToInt64((object)((EnumValue)source).Value()));
			break;
		case 21:
			this.Value(Convert.ToInt64(((ByteValue)source).Value()));
			break;
		case 3:
			this.Value((long)((NativePointerValue)source).GetValue());
			break;
		case 13:
			// Going through ulong means a native value above Int64.MaxValue comes out negative.
			this.Value((long)(ulong)((NativeUIntValue)source).Value());
			break;
		case 15:
			// The float is truncated toward zero, so 3.7f becomes 3.
			this.Value((long)((FloatValue)source).Value());
			break;
		case 14:
			this.Value((long)((SByteValue)source).Value());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}

internal sealed class NativeUIntValue : DataValueBase
{
	private nuint _uintPtrValue;

	public NativeUIntValue()
	{
	}

	public nuint Value()
	{
		return this._uintPtrValue;
	}

	public void Value(nuint value)
	{
		this._uintPtrValue = value;
	}

	public override DataValueBase Clone()
	{
		NativeUIntValue clone = new NativeUIntValue();
		clone.Value(this._uintPtrValue);
		clone.Tag(this.Tag());
		return clone;
	}

	public override object GetBoxedValue()
	{
		return this.Value();
	}

	public override void SetValue(object value)
	{
		// Unboxing requires the boxed object to be exactly nuint; a boxed uint or int, for
		// example, throws InvalidCastException instead of converting.
		this.Value((nuint)value);
	}

	public override int GetKind()
	{
		return 13;
	}

	/// <summary>
	/// Accepts fewer kinds than LongValue: Int16Value (2), ShortValue (9), CharValue (19),
	/// BoolValue (23) and NativePointerValue (3) have no case and throw
	/// ArgumentOutOfRangeException. IntValue, LongValue, FloatValue and SByteValue sources are
	/// widened to ulong before becoming a native unsigned value.
	/// </summary>
	public override DataValueBase AssignFrom(DataValueBase source)
	{
		this.Tag(source.Tag());
		switch (source.GetKind())
		{
		case 13:
			this.Value(((NativeUIntValue)source).Value());
			break;
		case 24:
			this.Value((UIntPtr)(uint)((CharValue2)source).Value());
			break;
		case 18:
			this.Value((UIntPtr)(ulong)((IntValue)source).GetValue());
			break;
		case 22:
			this.Value((UIntPtr)(uint)((UIntValue)source).Value());
			break;
		case 5:
			this.Value((UIntPtr)((SByteValue2)source).Value());
			break;
		case 16:
			this.Value((UIntPtr)(ulong)((LongValue)source).Value());
			break;
		case 4:
			this.Value((UIntPtr)((DecimalValue)source).Value());
			break;
		case 21:
			this.Value((nuint)((ByteValue)source).Value());
			break;
		case 15:
			this.Value((UIntPtr)(ulong)((FloatValue)source).Value());
			break;
		case 11:
			this.Value(new UIntPtr(Convert.ToUInt64((object)((EnumValue)source).Value())));
			break;
		case 14:
			this.Value((UIntPtr)(ulong)((SByteValue)source).Value());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}

internal static class BuildInfo
{
	private static readonly string TitleText = "Title";
	private static readonly DateTime BuildDateValue = new DateTime(2016, 1, 19);
	private static readonly string CopyrightText = "Copyright";

	/// <summary>
	/// Returns null when the assembly has no AssemblyFileVersionAttribute; a present attribute
	/// whose text is not a valid version, such as the single number "1", makes the Version
	/// constructor throw.
	/// </summary>
	public static Version FileVersion()
	{
		AssemblyFileVersionAttribute attribute = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(typeof(BuildInfo).Assembly, typeof(AssemblyFileVersionAttribute));
		if (attribute != null)
		{
			return new Version(attribute.Version);
		}
		return null;
	}

	/// <summary>
	/// Returns null when the attribute is absent; otherwise the informational string is returned as
	/// written, with no parsing.
	/// </summary>
	public static string InformationalVersion()
	{
		AssemblyInformationalVersionAttribute attribute = (AssemblyInformationalVersionAttribute)Attribute.GetCustomAttribute(typeof(BuildInfo).Assembly, typeof(AssemblyInformationalVersionAttribute));
		if (attribute != null)
		{
			return attribute.InformationalVersion;
		}
		return null;
	}

	public static string Title()
	{
		return BuildInfo.TitleText;
	}

	public static string Copyright()
	{
		return BuildInfo.CopyrightText;
	}

	public static DateTime BuildDate()
	{
		return BuildInfo.BuildDateValue;
	}
}

internal sealed class IntValue2 : ContainerValueBase
{
	private int _i4Value;

	public IntValue2()
	{
	}

	public int Value()
	{
		return this._i4Value;
	}

	public void Value(int value)
	{
		this._i4Value = value;
	}

	public override int GetKind()
	{
		return 10;
	}

	/// <summary>
	/// Only another IntValue2 (kind 10) is accepted; any other holder, including IntValue (kind
	/// 18), throws.
	/// </summary>
	public override DataValueBase AssignFrom(DataValueBase source)
	{
		this.Tag(source.Tag());
		int kind = source.GetKind();
		if (kind == 10)
		{
			this.Value(((IntValue2)source).Value());
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override DataValueBase Clone()
	{
		IntValue2 clone = new IntValue2();
		clone.Value(this._i4Value);
		clone.Tag(this.Tag());
		return clone;
	}
}

internal static class TypeHelper
{
	/// <summary>
	/// Strips by-ref, array and pointer layers recursively until a plain type remains, so
	/// int[]&amp; gives int[] and then int.
	/// </summary>
	public static Type GetRootElementType(Type type)
	{
		if (type.IsByRef == true || type.IsArray == true || type.IsPointer == true)
		{
			return TypeHelper.GetRootElementType(type.GetElementType());
		}
		return type;
	}

	/// <summary>
	/// Removes at most one by-ref or pointer layer and leaves arrays untouched: int** gives int*,
	/// while int[] stays int[].
	/// </summary>
	public static Type GetPointeeType(Type type)
	{
		if (type.HasElementType == true && type.IsArray == false)
		{
			type = type.GetElementType();
		}
		return type;
	}

	/// <summary>
	/// Walks from the outermost layer inward and pushes one pair per layer: First 0 with Second as
	/// the array rank, First 1 for by-ref, First 2 for pointer. The innermost layer ends on top of
	/// the stack, which is the order ApplyModifiers pops in: for int*[] the array pair is pushed,
	/// then the pointer pair, and the walk stops at int.
	/// </summary>
	public static ArrayStack<IntPair> GetModifiers(Type type)
	{
		ArrayStack<IntPair> modifiers = new ArrayStack<IntPair>();
		Type current = type;
		while (true)
		{
			if (current.IsArray == true)
			{
				modifiers.Push(new IntPair
				{
					First = 0,
					Second = current.GetArrayRank()
				});
			}
			else if (current.IsByRef == true)
			{
				modifiers.Push(new IntPair
				{
					First = 1
				});
			}
			else
			{
				if (current.IsPointer == false)
				{
					break;
				}
				modifiers.Push(new IntPair
				{
					First = 2
				});
			}
			current = current.GetElementType();
		}
		return modifiers;
	}

	/// <summary>
	/// Reads only trailing '&amp;' and '*' characters, last one first, and discards the remaining
	/// name; array brackets are not recognized, so "Int32[]" yields an empty stack. For
	/// "Int32*&amp;" the by-ref pair is pushed first and the pointer pair ends on top, the same
	/// layout GetModifiers gives for that type.
	/// </summary>
	public static ArrayStack<IntPair> ParseModifiers(string typeName)
	{
		string text = typeName;
		ArrayStack<IntPair> modifiers = new ArrayStack<IntPair>();
		while (true)
		{
			if (text.EndsWith("&", StringComparison.Ordinal) == true)
			{
				modifiers.Push(new IntPair
				{
					First = 1
				});
				text = text.Substring(0, text.Length - 1);
			}
			else
			{
				if (text.EndsWith("*", StringComparison.Ordinal) == false)
				{
					break;
				}
				modifiers.Push(new IntPair
				{
					First = 2
				});
				text = text.Substring(0, text.Length - 1);
			}
		}
		return modifiers;
	}

	/// <summary>
	/// Pops from the innermost layer outward, so applying the stack from int*[] to int builds int*
	/// and then int*[]. The call empties the stack, so a caller that needs the modifiers again must
	/// build a new one.
	/// </summary>
	public static Type ApplyModifiers(Type type, ArrayStack<IntPair> modifiers)
	{
		Type result = type;
		while (modifiers.Count > 0)
		{
			IntPair modifier = modifiers.Pop();
			switch (modifier.First)
			{
			case 0:
				// Rank 1 uses the parameterless MakeArrayType because MakeArrayType(1) creates a
				// multidimensional-style array type (int[*]), not the ordinary vector int[].
				if (modifier.Second == 1)
				{
					result = result.MakeArrayType();
				}
				else
				{
					result = result.MakeArrayType(modifier.Second);
				}
				break;
			case 1:
				result = result.MakeByRefType();
				break;
			case 2:
				result = result.MakePointerType();
				break;
			}
		}
		return result;
	}
}

internal sealed class DebugHelper
{
	/// <summary>
	/// ConditionalAttribute removes calls to this method from code compiled without the DEBUG
	/// symbol; where calls remain, the empty body does nothing.
	/// </summary>
	[Conditional("DEBUG")]
	public static void LogDebug(string message)
	{
	}
}

internal sealed class RangeValue : ByteTagBase
{
	private int _start;
	private int _end;

	public RangeValue()
	{
	}

	public int Start()
	{
		return this._start;
	}

	public void Start(int value)
	{
		this._start = value;
	}

	public int End()
	{
		return this._end;
	}

	public void End(int value)
	{
		this._end = value;
	}

	public override byte GetTagKind()
	{
		return 4;
	}
}

internal sealed class NamePair
{
	private string _name;

	private string _description;

	public NamePair()
	{
	}

	public string Name()
	{
		return this._name;
	}

	/// <summary>
	/// Setters are internal, so code outside the assembly can read the pair but not change it.
	/// </summary>
	internal void Name(string value)
	{
		this._name = value;
	}

	public string Description()
	{
		return this._description;
	}

	internal void Description(string value)
	{
		this._description = value;
	}
}

internal sealed partial class RpcClient2 : TransportBase
{
	private static Logger Log = LogManager.GetLogger("ClientServiceSocketHandler");

	/// <summary>
	/// Static, so ids are unique across all RpcClient2 instances in the process rather than per
	/// connection; it is read and incremented only under the static RequestIdLock.
	/// </summary>
	private static long _nextRequestId = 0L;

	private static object RequestIdLock = new object();

	private EventHandler<ClosedEventArgs> _closed;

	private CallContext _callContext;

	private ArrayTypeCatalog _catalog = new ArrayTypeCatalog();

	private ResponseCompleter _completer = new ResponseCompleter();

	private ResultBuffer _resultBuffer = new ResultBuffer();

	/// <summary>
	/// Maps request id to the completion callback of a call waiting for a result; touched only
	/// under _pendingLock because InvokeAsync and OnResponseReceived may run on different threads.
	/// </summary>
	private Dictionary<long, Action<_Response>> _pendingResponses = new Dictionary<long, Action<_Response>>();

	private object _pendingLock = new object();

	public RpcClient2()
	{
	}

	/// <summary>
	/// Lock-free add: it combines the handler with the delegate it read and stores the result only
	/// if _closed still holds that delegate; otherwise it retries with the newer value, so a
	/// concurrent add or remove is not lost.
	/// </summary>
	public void AddClosed(EventHandler<ClosedEventArgs> handler)
	{
		EventHandler<ClosedEventArgs> current = this._closed;
		while (true)
		{
			EventHandler<ClosedEventArgs> original = current;
			EventHandler<ClosedEventArgs> combined = (EventHandler<ClosedEventArgs>)Delegate.Combine(original, handler);
			current = Interlocked.CompareExchange<EventHandler<ClosedEventArgs>>(ref this._closed, combined, original);
			if (current == original)
			{
				break;
			}
		}
	}

	public void RemoveClosed(EventHandler<ClosedEventArgs> handler)
	{
		EventHandler<ClosedEventArgs> current = this._closed;
		while (true)
		{
			EventHandler<ClosedEventArgs> original = current;
			EventHandler<ClosedEventArgs> removed = (EventHandler<ClosedEventArgs>)Delegate.Remove(original, handler);
			current = Interlocked.CompareExchange<EventHandler<ClosedEventArgs>>(ref this._closed, removed, original);
			if (current == original)
			{
				break;
			}
		}
	}

	internal CallContext GetCallContext()
	{
		return this._callContext;
	}

	protected override void OnOpened()
	{
		RpcClient2.Log.Debug("Client service seystem initialized, EndPoint: {0}.", new object[]
		{
			this.GetEndPoint()
		});
		// A new CallContext is made on each open and set to null on disconnect, so GetCallContext
		// returns null while no connection is open.
		this._callContext = new CallContext(this.GetEndPoint(), false);
	}

	protected override void OnStatus(string reason)
	{
		RpcClient2.Log.Debug("Client service seystem closing, EndPoint: {0}, Reason: {1}", new object[]
		{
			this.GetEndPoint(),
			reason
		});
	}

	protected override void OnDisconnected(string reason)
	{
		// Clears the buffer that OnDataReceived passes to the decoder, so decoding after a later
		// open starts from an empty buffer.
		this._resultBuffer.Reset();
		this._callContext = null;
		// Reading the field into a local first means a handler removed concurrently cannot leave a
		// null between the check and the call.
		EventHandler<ClosedEventArgs> handler = this._closed;
		if (handler != null)
		{
			handler(this, new ClosedEventArgs(reason));
		}
	}

	protected override void OnDataReceived(byte[] data)
	{
		// The catalog decodes the bytes using the shared result buffer and passes decoded messages
		// to OnMessage together with a received-byte count.
		this._catalog.Decode(data, this._resultBuffer, this.OnMessage);
	}

	/// <summary>
	/// Returns a task that completes from the matching response, faults after 10 seconds without
	/// one, or faults at once if registering or sending fails; those errors are not thrown to the
	/// caller.
	/// </summary>
	public Task<TResult> InvokeAsync<TResult>(string serviceName, string methodName, object[] args)
	{
		PendingCall<TResult> call = new PendingCall<TResult>();
		call.owner = this;
		call.serviceName = serviceName;
		call.methodName = methodName;
		call.request = this.CreateRequest(false, call.serviceName, call.methodName, args);
		call.completion = new TaskCompletionSource<TResult>();
		try
		{
			// The callback is registered before the request is sent; otherwise a quick response
			// could arrive first, be logged as not found and dropped, and the task would only end
			// by timing out.
			lock (this._pendingLock)
			{
				this._pendingResponses.Add(call.request.RequestId, call.Complete);
			}
			this.SendRequest(call.request);
			// Starts the timeout watcher on the default scheduler; it blocks a pool thread for up
			// to 10 seconds per call.
			Task.Factory.StartNew(call.AwaitResponse, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}
		catch (Exception exception)
		{
			RpcClient2.Log.Error(exception, "Client service request failed, EndPoint: {0}.", new object[]
			{
				this.GetEndPoint()
			});
			call.completion.TrySetException(exception);
		}
		return call.completion.Task;
	}

	/// <summary>
	/// One-way call: no callback is registered and no timeout is started, and unlike the generic
	/// overload any encoding or sending exception reaches the caller.
	/// </summary>
	public void InvokeAsync(string serviceName, string methodName, object[] args)
	{
		_Request request = this.CreateRequest(true, serviceName, methodName, args);
		this.SendRequest(request);
	}

	/// <summary>
	/// Ids start at 0 and rise by one per request across all instances, so the first two requests
	/// in the process get 0 and 1; one-way requests consume ids too.
	/// </summary>
	private _Request CreateRequest(bool isOneWay, string serviceName, string methodName, object[] args)
	{
		long requestId;
		lock (RpcClient2.RequestIdLock)
		{
			long current = RpcClient2._nextRequestId;
			RpcClient2._nextRequestId = current + 1L;
			requestId = current;
		}
		return new _Request
		{
			RequestId = requestId,
			IsOneWay = isOneWay,
			ServiceName = serviceName,
			MethodName = methodName,
			Args = args
		};
	}

	private void SendRequest(_Request request)
	{
		byte[] data = this._catalog.Encode(request);
		RpcClient2.Log.Debug("Client service request sent, EndPoint: {0}, RequestId: {1}, ServiceName: {2}, MethodName: {3}, BytesSent: {4}", new object[]
		{
			this.GetEndPoint(),
			request.RequestId,
			request.ServiceName,
			request.MethodName,
			data.Length
		});
		this.Send(data);
	}

	/// <summary>
	/// Incoming requests are not run where they were decoded; they are queued to the UI thread
	/// through ThreadHelper.BeginUIInvoke, with the request held in a RequestDispatch object.
	/// </summary>
	private void OnRequestReceived(_Request request, long bytesReceived)
	{
		RequestDispatch dispatch = new RequestDispatch();
		dispatch.owner = this;
		dispatch.request = request;
		RpcClient2.Log.Debug("Client service request forwarded, EndPoint: {0}, RequestId: {1}, ServiceName: {2}, MethodName: {3}, BytesReceived: {4}", new object[]
		{
			this.GetEndPoint(),
			dispatch.request.RequestId,
			dispatch.request.ServiceName,
			dispatch.request.MethodName,
			bytesReceived
		});
		ThreadHelper.BeginUIInvoke(new Action(dispatch.Execute));
	}

	private void OnResponseReceived(_Response response, long bytesReceived)
	{
		RpcClient2.Log.Trace<string, long, long>("Client service response received, EndPoint: {0}, RequestId: {1}, BytesReceived: {2}", this.GetEndPoint(), response.RequestId, bytesReceived);
		Action<_Response> callback = null;
		// The entry is removed under the lock but the callback runs after the lock is released, so
		// code triggered by completing the task does not run while _pendingLock is held. A
		// response whose id has no entry, such as a second response to the same id, is logged and
		// dropped.
		lock (this._pendingLock)
		{
			if (this._pendingResponses.TryGetValue(response.RequestId, out callback))
			{
				this._pendingResponses.Remove(response.RequestId);
			}
			else
			{
				RpcClient2.Log.Warn<string, long>("Client service request not found, EndPoint: {0}, RequestId: {1}", this.GetEndPoint(), response.RequestId);
			}
		}
		if (callback != null)
		{
			callback(response);
		}
	}

	/// <summary>
	/// A message that is neither a _Request nor a _Response, or any exception thrown while handling
	/// one, is logged and closes the connection.
	/// </summary>
	private void OnMessage(object message, long bytesReceived)
	{
		try
		{
			_Request request = message as _Request;
			if (request != null)
			{
				this.OnRequestReceived(request, bytesReceived);
			}
			else
			{
				_Response response = message as _Response;
				if (response != null)
				{
					this.OnResponseReceived(response, bytesReceived);
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}
		catch (Exception exception)
		{
			RpcClient2.Log.Error(exception, "Processing client service message failed, EndPoint: {0}.", new object[]
			{
				this.GetEndPoint()
			});
			this.Close();
		}
	}

	/// <summary>
	/// Holds the state of one result-returning call so that Complete and AwaitResponse can be
	/// handed out as delegates.
	/// </summary>
	private sealed class PendingCall<T0>
	{
		public TaskCompletionSource<T0> completion;
		public string serviceName;
		public string methodName;
		public _Request request;
		public RpcClient2 owner;

		public PendingCall()
		{
		}

		internal void Complete(_Response response)
		{
			ResponseCompleter.CompleteTask<T0>(this.completion, response);
		}

		internal void AwaitResponse()
		{
			// Wait returns false only if the task is still incomplete after 10 seconds; the
			// timeout is set with TrySetException, so if the response completes the task first,
			// the task keeps that result.
			if (this.completion.Task.Wait(TimeSpan.FromSeconds(10.0)) == false)
			{
				TimeoutException timeoutException = new TimeoutException(ErrorMessages.RequestTimedOut());
				// Service and method names are attached to the exception's Data so whoever
				// observes the timeout can tell which call failed.
				timeoutException.Data.Add("ServiceName", this.serviceName);
				timeoutException.Data.Add("MethodName", this.methodName);
				this.completion.TrySetException(timeoutException);
				RpcClient2.Log.Warn("Client service handler not responding, EndPoint: {0}, RequestId: {1}, ServiceName: {2}, MethodName: {3}", new object[]
				{
					this.owner.GetEndPoint(),
					this.request.RequestId,
					this.serviceName,
					this.methodName
				});
			}
		}
	}

	private sealed partial class RequestDispatch
	{
		public _Request request;
		public RpcClient2 owner;
		public Action<object> callback;

		public RequestDispatch()
		{
		}
	}
}

internal sealed class Counter
{
	private int _count;

	public Counter()
	{
	}
}

internal sealed class EnumValue : DataValueBase
{
	private Enum _enumValue;

	public EnumValue(Enum value)
	{
		// The held value must not be null because its runtime type decides the enum type used by
		// SetValue and AssignFrom; the value given here fixes the enum type of this holder.
		if (value == null)
		{
			throw new ArgumentException();
		}
		this._enumValue = value;
	}

	public Enum Value()
	{
		return this._enumValue;
	}

	public void Value(Enum value)
	{
		if (value == null)
		{
			throw new ArgumentException();
		}
		this._enumValue = value;
	}

	public override object GetBoxedValue()
	{
		return this.Value();
	}

	public override void SetValue(object value)
	{
		// Parses the text form of the input against the current enum type, so either a member name
		// or a number works: an int 2 becomes "2" and then the member with underlying value 2.
		this.Value((Enum)Enum.Parse(this.Value().GetType(), value.ToString()));
	}

	public override int GetKind()
	{
		return 11;
	}

	/// <summary>
	/// The enum type never changes: an enum of the same type is stored as is, while one of another
	/// enum type and each listed integer kind are converted through Enum.ToObject into the current
	/// type. Kinds with no case, such as FloatValue (15) or NativeUIntValue (13), throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public override DataValueBase AssignFrom(DataValueBase source)
	{
		this.Tag(source.Tag());
		int kind = source.GetKind();
		switch (kind)
		{
		case 11:
		{
			Type enumType = this._enumValue.GetType();
			Enum sourceValue = ((EnumValue)source).Value();
			if (sourceValue.GetType() == enumType)
			{
				this.Value(sourceValue);
			}
			else
			{
				this.Value((Enum)Enum.ToObject(enumType, sourceValue));
			}
			break;
		}
		case 2:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((Int16Value)source).Value()));
			break;
		case 18:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((IntValue)source).GetValue()));
			break;
		case 16:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((LongValue)source).Value()));
			break;
		case 22:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((UIntValue)source).Value()));
			break;
		case 5:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((SByteValue2)source).Value()));
			break;
		case 4:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((DecimalValue)source).Value()));
			break;
		case 9:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((ShortValue)source).Value()));
			break;
		case 24:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((CharValue2)source).Value()));
			break;
		case 21:
			this.Value((Enum)Enum.ToObject(this._enumValue.GetType(), ((ByteValue)source).Value()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override DataValueBase Clone()
	{
		// The constructor receives the current value, so the clone has the same enum type and
		// value, plus the copied tag.
		EnumValue clone = new EnumValue(this._enumValue);
		clone.Tag(this.Tag());
		return clone;
	}
}
