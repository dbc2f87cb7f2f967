/*
 * Dispatches remote calls to service methods, tracks app connections in progress, and reads binary
 * payloads and license state. ResponseCompleter resolves a named service, finds the requested
 * method by reflection and calls it. It puts a CallContext or RemoteApp in front of the arguments
 * when the method's first parameter asks for one, and it settles a caller's TaskCompletionSource
 * from a _Response. AppConnectionService keeps a locked map of RpcClient2 instances keyed by app
 * Guid. An entry lives from RequestConnect until OnAppConnected or OnAppConnectFailed removes it.
 * Several DataValueBase subclasses each wrap one value under an integer Kind that AssignFrom
 * switches on, and PrimitiveReader decodes little-endian primitives and length-prefixed strings
 * from an fv stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Client;
using NLog;

/// <summary>
/// Links messaging to service code: Dispatch runs a requested method and hands its result or a
/// serialized error to a callback, and CompleteTask turns a response into the outcome of a pending
/// task.
/// </summary>
internal sealed class ResponseCompleter
{
  /// <summary>
  /// Looks only at the method's first declared parameter. When it is CallContext or RemoteApp, the
  /// caller's arguments shift right by one and index 0 receives the context or its cbr() value. For
  /// example, args {"a","b"} with a CallContext-first method become {context,"a","b"}. Any other
  /// method gets args back unchanged.
  /// </summary>
  private object[] BuildArguments(MethodInfo method, object[] args, CallContext context)
  {
    // FirstOrDefault yields null for a parameterless method, so neither branch matches and args
    // pass through as given.
    Type firstParameterType = ((IEnumerable<ParameterInfo>) method.GetParameters()).Select<ParameterInfo, Type>((Func<ParameterInfo, Type>) (p => p.ParameterType)).FirstOrDefault<Type>();
    if (firstParameterType == typeof (CallContext))
    {
      this.PrependSlot(ref args);
      args[0] = (object) context;
    }
    else if (firstParameterType == typeof (RemoteApp))
    {
      // A RemoteApp parameter can be filled only when the context carries one, so the call fails
      // here before anything is invoked; Dispatch turns this exception into a serialized error for
      // the callback.
      if (context.cbr() == null)
        throw new InvalidOperationException(ErrorMessages.ob());
      this.PrependSlot(ref args);
      args[0] = (object) context.cbr();
    }
    return args;
  }

  /// <summary>
  /// Replaces args with a new array one element longer, leaving index 0 empty and shifting the old
  /// items up by one; a null args becomes a one-element array. The ref parameter is how the caller
  /// receives the new array.
  /// </summary>
  private void PrependSlot(ref object[] args)
  {
    if (args == null)
    {
      args = new object[1];
    }
    else
    {
      object[] objArray = new object[args.Length + 1];
      args.CopyTo((Array) objArray, 1);
      args = objArray;
    }
  }

  /// <summary>
  /// The null and empty-name checks sit outside the try, so only they throw to the caller. Any
  /// failure while resolving the service, finding the method, building arguments or invoking it is
  /// caught, reduced to its root cause, serialized and passed to the callback instead of being
  /// rethrown.
  /// </summary>
  public void Dispatch(_Request request, CallContext context, Action<object> callback)
  {
    if (request == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775519195));
    if (string.IsNullOrEmpty(request.ServiceName) || string.IsNullOrEmpty(request.MethodName))
      throw new ArgumentException(ErrorMessages.nd());
    try
    {
      // The service is looked up by name as IAppRegistrar, but the method is then searched on its
      // concrete runtime type, so the target need not belong to that interface.
      IAppRegistrar service = ServiceProvider.GetService<IAppRegistrar>(request.ServiceName);
      MethodInfo method = TypeNameFormatter.abt(service.GetType(), request.MethodName, true);
      object[] arguments = this.BuildArguments(method, request.Args, context);
      // Only an exact Task<object> return type takes the asynchronous path. A method returning
      // plain Task or another Task type goes through the synchronous branch, and the callback
      // receives the task object itself. In the asynchronous path a faulted task is reported as
      // its serialized root cause.
      if (method.ReturnType == typeof (Task<object>))
      {
        (method.Invoke((object) service, arguments) as Task<object>).ContinueWith((Action<Task<object>>) (task => callback(task.IsFaulted ? (object) task.Exception.GetRootCause().Serialize() : task.Result)));
      }
      else
      {
        object result = method.Invoke((object) service, arguments);
        callback(result);
      }
    }
    catch (Exception ex)
    {
      callback((object) ex.GetRootCause().Serialize());
    }
  }

  /// <summary>
  /// Settles a pending call from its response. A task that has already faulted is left alone, and a
  /// null response cancels the task. A _Exception payload becomes a RemoteException, and anything
  /// else is cast to TResult. The cast throws InvalidCastException for a payload of another type.
  /// The completion must not already be canceled or completed, because the Set calls throw on those
  /// states.
  /// </summary>
  internal static void CompleteTask<TResult>(TaskCompletionSource<TResult> completion, _Response response)
  {
    if (completion == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775519024));
    if (completion.Task.IsFaulted)
      return;
    if (response == null)
    {
      completion.SetCanceled();
    }
    else
    {
      _Exception result = response.Result as _Exception;
      if (result != null)
        completion.SetException((Exception) new RemoteException(result));
      else
        completion.SetResult((TResult) response.Result);
    }
  }
}
internal sealed class ArrayValue : DataValueBase
{
  private Array values;

  public ArrayValue()
  {
  }
}
/// <summary>
/// Wraps a short as value kind 2 and accepts conversions from many other numeric kinds.
/// </summary>
internal sealed class Int16Value : DataValueBase
{
  private short shortValue;

  public Int16Value()
  {
  }

  public short Value() => this.shortValue;

  public void Value(short e) => this.shortValue = e;

  /// <summary>
  /// The setter narrows the listed integral and floating types with plain casts, which under the
  /// default unchecked context wrap or truncate instead of throwing: int 70000 becomes 4464 and
  /// double 3.9 becomes 3. Other types go through Convert.ToInt16, which rounds and throws
  /// OverflowException outside the short range.
  /// </summary>
  public override object BoxedValue
  {
    get => (object) this.Value();
    set
    {
      if (value is int intValue)
        this.Value((short) intValue);
      else if (value is long longValue)
        this.Value((short) longValue);
      else if (value is ushort ushortValue)
        this.Value((short) ushortValue);
      else if (value is uint uintValue)
        this.Value((short) uintValue);
      else if (value is ulong ulongValue)
        this.Value((short) ulongValue);
      else if (value is float floatValue)
        this.Value((short) floatValue);
      else if (value is double doubleValue)
        this.Value((short) doubleValue);
      else
        this.Value(Convert.ToInt16(value));
    }
  }

  /// <summary>
  /// Builds a new instance carrying the same short and the same ado() value, so changing the copy
  /// leaves this one untouched.
  /// </summary>
  public override DataValueBase Clone()
  {
    Int16Value copy = new Int16Value();
    copy.Value(this.shortValue);
    copy.ado(this.ado());
    return (DataValueBase) copy;
  }

  /// <summary>
  /// Kind 2 is the code other AssignFrom implementations switch on to recognise an Int16Value.
  /// </summary>
  public override int Kind => 2;

  /// <summary>
  /// Copies ado() from the source first, then chooses a conversion by the source's Kind, casting
  /// the source to the matching subclass and narrowing its payload to short. Plain casts wrap or
  /// truncate. An enum source goes through Convert.ToInt16 and can throw OverflowException. An
  /// unlisted Kind throws ArgumentOutOfRangeException after ado() has already been overwritten.
  /// </summary>
  public override DataValueBase AssignFrom(DataValueBase e)
  {
    this.ado(e.ado());
    switch (e.Kind)
    {
      case 2:
        this.Value(((Int16Value) e).Value());
        break;
      case 3:
        this.Value((short) (int) ((NativePointerValue) e).GetValue());
        break;
      case 4:
        this.Value((short) ((DecimalValue) e).ads());
        break;
      case 5:
        this.Value((short) ((SByteValue2) e).ahi());
        break;
      case 9:
        this.Value((short) ((ShortValue) e).ox());
        break;
      case 11:
        this.Value(Convert.ToInt16((object) ((EnumValue) e).Value()));
        break;
      case 14:
        this.Value((short) ((SByteValue) e).aay());
        break;
      case 15:
        this.Value((short) ((FloatValue) e).ahg());
        break;
      case 16:
        this.Value((short) ((LongValue) e).Value());
        break;
      case 18:
        this.Value((short) ((IntValue) e).GetValue());
        break;
      case 21:
        this.Value(Convert.ToInt16(((ByteValue) e).abs()));
        break;
      case 22:
        this.Value((short) ((UIntValue) e).abm());
        break;
      case 23:
        this.Value((short) Convert.ToByte(((BoolValue) e).awd()));
        break;
      case 24:
        this.Value((short) ((CharValue2) e).adq());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return (DataValueBase) this;
  }
}
/// <summary>
/// Tracks app connections in progress. RequestConnect creates and opens an RpcClient2 per app Guid,
/// and OnAppConnecting attaches a RemoteApp to that client. OnAppConnected or OnAppConnectFailed
/// then removes the entry. These callbacks share the clients dictionary, so every access takes
/// syncRoot.
/// </summary>
internal sealed class AppConnectionService : 
  NamedService,
  IAppRegistrar,
  INamedService,
  IService
{
  private Logger logger = LogManager.GetLogger(ResourceStrings.aci(-775506691));
  /// <summary>
  /// Pending connections keyed by app Guid; an entry exists from RequestConnect until
  /// OnAppConnected or OnAppConnectFailed removes it.
  /// </summary>
  private Dictionary<Guid, RpcClient2> clients = new Dictionary<Guid, RpcClient2>();
  private object syncRoot = new object();

  /// <summary>
  /// Requires ClientService to be connected, otherwise it throws before creating anything. A
  /// repeated Guid overwrites the stored client.
  /// </summary>
  public void RequestConnect(Guid e)
  {
    ClientService service = ServiceProvider.GetService<ClientService>();
    if (!service.IsConnected)
      throw new InvalidOperationException(ErrorMessages.nv());
    this.logger.Debug(ResourceStrings.aci(-775506716), (object) e);
    RpcClient2 client = new RpcClient2();
    lock (this.syncRoot)
      this.clients[e] = client;
    // ContinueWith runs on every outcome of the aya task, so bkx is called with client.lx().cbr()
    // whether that task succeeded or faulted.
    client.aya(service.RemoteEndPoint).ContinueWith((Action<Task>) (t => service.bkx(client.lx().cbr())));
  }

  /// <summary>
  /// Throws a plain Exception for an unknown Guid instead of returning null, so OnAppConnecting
  /// fails unless RequestConnect registered that app first.
  /// </summary>
  private RpcClient2 GetClient(Guid e)
  {
    RpcClient2 client;
    lock (this.syncRoot)
    {
      if (!this.clients.TryGetValue(e, out client))
        throw new Exception(TextFormatter.Format(ErrorMessages.oo(), (object) e));
    }
    return client;
  }

  /// <summary>
  /// Lookup and removal happen under one lock, so two completions for the same Guid cannot both
  /// obtain the client; the second one throws.
  /// </summary>
  private RpcClient2 RemoveClient(Guid e)
  {
    RpcClient2 client;
    lock (this.syncRoot)
    {
      if (!this.clients.TryGetValue(e, out client))
        throw new Exception(TextFormatter.Format(ErrorMessages.oo(), (object) e));
      this.clients.Remove(e);
    }
    return client;
  }

  /// <summary>
  /// Leaves the client registered and passes a RemoteApp built from the _App and the client to
  /// lx().aao.
  /// </summary>
  public void OnAppConnecting(_App e)
  {
    if (e == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775506771));
    RpcClient2 client = this.GetClient(e.AppId);
    client.lx().aao(new RemoteApp(e, client));
  }

  /// <summary>
  /// Removes the entry, then hands lx().cbr() of that client to ClientService.bkx, the same call
  /// the RequestConnect continuation makes.
  /// </summary>
  public void OnAppConnected(Guid e)
  {
    RpcClient2 client = this.RemoveClient(e);
    ServiceProvider.GetService<ClientService>().bkx(client.lx().cbr());
  }

  /// <summary>
  /// Removes the entry, throwing if the Guid is not there, and then logs the Guid together with the
  /// message o.
  /// </summary>
  public void OnAppConnectFailed(Guid e, string o)
  {
    this.RemoveClient(e);
    this.logger.Error(ResourceStrings.aci(-775506600), (object) e, (object) o);
  }
}
/// <summary>
/// Wraps a MethodBase as value kind 20 and accepts assignment only from another kind 20 value.
/// </summary>
internal sealed class MethodValue : DataValueBase
{
  private MethodBase method;

  public MethodValue()
  {
  }

  public MethodBase Method() => this.method;

  public void Method(MethodBase e) => this.method = e;

  /// <summary>
  /// Method() is dereferenced directly, so calling this before a method is set throws
  /// NullReferenceException.
  /// </summary>
  public IntPtr FunctionPointer() => this.Method().MethodHandle.GetFunctionPointer();

  public override object BoxedValue
  {
    get => (object) this.Method();
    // The setter casts, so a value that is not a MethodBase throws InvalidCastException, while
    // null is stored as is.
    set => this.Method((MethodBase) value);
  }

  public override int Kind => 20;

  /// <summary>
  /// ado() is copied before the Kind check, so a mismatched source still overwrites it before
  /// ArgumentOutOfRangeException is thrown.
  /// </summary>
  public override DataValueBase AssignFrom(DataValueBase e)
  {
    this.ado(e.ado());
    if (e.Kind != 20)
      throw new ArgumentOutOfRangeException();
    this.Method(((MethodValue) e).Method());
    return (DataValueBase) this;
  }

  public override DataValueBase Clone()
  {
    MethodValue copy = new MethodValue();
    copy.Method(this.method);
    copy.ado(this.ado());
    return (DataValueBase) copy;
  }
}
/// <summary>
/// One shared zero-length array per element type, so callers can hand out an empty T[] without
/// allocating.
/// </summary>
internal static class EmptyArray<T>
{
  public static readonly T[] Empty = new T[0];
}
/// <summary>
/// Kind 6 value pairing a FieldInfo with an object; AssignFrom and Clone copy both references, not
/// the objects behind them.
/// </summary>
internal sealed class FieldValue : ContainerValueBase
{
  private object fieldValue;
  private FieldInfo field;

  public FieldValue()
  {
  }

  public object Value() => this.fieldValue;

  public void Value(object e) => this.fieldValue = e;

  public FieldInfo Field() => this.field;

  public void Field(FieldInfo e) => this.field = e;

  public override int Kind => 6;

  public override DataValueBase AssignFrom(DataValueBase e)
  {
    this.ado(e.ado());
    if (e.Kind != 6)
      throw new ArgumentOutOfRangeException();
    this.Value(((FieldValue) e).Value());
    this.Field(((FieldValue) e).Field());
    return (DataValueBase) this;
  }

  public override DataValueBase Clone()
  {
    FieldValue copy = new FieldValue();
    copy.Value(this.fieldValue);
    copy.Field(this.field);
    copy.ado(this.ado());
    return (DataValueBase) copy;
  }
}
/// <summary>
/// Supplies a shared CodeRegistry wrapped in ak and an embedded resource stream, which LicenseInfo
/// passes to its cae and rq calls.
/// </summary>
internal sealed class ResourceLoader
{
  /// <summary>
  /// Created on the first GetCache call and then kept for the rest of the process.
  /// </summary>
  private static CodeRegistry registry;
  /// <summary>
  /// ThreadStatic gives each thread its own cached stream, so threads never share one read
  /// position.
  /// </summary>
  [ThreadStatic]
  private static Stream stream;

  /// <summary>
  /// Synchronized locks the whole static method, so two threads cannot both see null and create two
  /// registries. Each call still returns a new ak around the one shared registry.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  public static ak GetCache()
  {
    if (ResourceLoader.registry != null)
      return new ak(ResourceLoader.registry);
    ResourceLoader.registry = new CodeRegistry();
    return new ak(ResourceLoader.registry);
  }

  /// <summary>
  /// Needs no lock because the cached field is per thread. If the assembly has no resource of that
  /// name, the field stays null and the lookup repeats on the next call.
  /// </summary>
  public static Stream GetResourceStream()
  {
    if (ResourceLoader.stream != null)
      return ResourceLoader.stream;
    ResourceLoader.stream = typeof (ResourceLoader).Assembly.GetManifestResourceStream("fdce36f855cd4ec5ae0156e8cbf67249");
    return ResourceLoader.stream;
  }
}
/// <summary>
/// Record of an id, a kind and four unsigned values, exposed through getter and setter method pairs
/// with no validation.
/// </summary>
internal sealed class ResourceEntry
{
  private int id;
  private int kind;
  private uint offset;
  private uint length;
  private uint flags;
  private uint reserved;

  public int Id() => this.id;

  public void Id(int e) => this.id = e;

  public int Kind() => this.kind;

  public void Kind(int e) => this.kind = e;

  public uint Offset() => this.offset;

  public void Offset(uint e) => this.offset = e;

  public uint Length() => this.length;

  public void Length(uint e) => this.length = e;

  public uint Flags() => this.flags;

  public void Flags(uint e) => this.flags = e;

  public uint Reserved() => this.reserved;

  public void Reserved(uint e) => this.reserved = e;
}
/// <summary>
/// Reads little-endian primitives, characters and 7-bit length-prefixed strings from an fv stream.
/// Multi-byte values are assembled in the shared buffer after FillBuffer has read exactly the
/// needed count, and end of stream raises an exception. The decoder keeps partial-character state
/// between calls, and after Close every reading method fails.
/// </summary>
internal sealed class PrimitiveReader : IDisposable
{
  /// <summary>
  /// Set to null on disposal; most read methods check it and throw when it is null.
  /// </summary>
  private fv stream;
  /// <summary>
  /// Scratch space for FillBuffer, at least 16 bytes so ReadDecimal fits, and larger when the
  /// encoding needs more bytes for one char.
  /// </summary>
  private byte[] buffer;
  private Decoder decoder;
  private byte[] charBytes;
  private char[] singleChar;
  private char[] charBuffer;
  /// <summary>
  /// Most chars that 128 bytes can decode to; it sizes charBuffer so one 128-byte chunk in
  /// ReadString always fits. For the default UTF-8 encoding this is 129.
  /// </summary>
  private int maxCharsSize;
  /// <summary>
  /// True only for UnicodeEncoding, in which case single-char reads fetch two bytes at a time and
  /// chunk sizes double.
  /// </summary>
  private bool is2BytesPerChar;
  /// <summary>
  /// True only when the stream's runtime type is exactly fv, not a subclass; it enables the direct
  /// paths in ReadInt32 and InternalReadChars.
  /// </summary>
  private bool isMemoryStream;

  public PrimitiveReader(fv e)
    : this(e, (Encoding) new UTF8Encoding())
  {
  }

  public PrimitiveReader(fv e, Encoding o)
  {
    if (e == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775515038));
    if (o == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775515106));
    if (!e.axl())
      throw new ArgumentException(ResourceStrings.aci(-775515127));
    this.stream = e;
    this.decoder = o.GetDecoder();
    this.maxCharsSize = o.GetMaxCharCount(128);
    // With UTF-8, GetMaxByteCount(1) is 6, so the 16-byte floor below decides the buffer size.
    int num = o.GetMaxByteCount(1);
    if (num < 16)
      num = 16;
    this.buffer = new byte[num];
    this.charBuffer = (char[]) null;
    this.charBytes = (byte[]) null;
    this.is2BytesPerChar = (object) o is UnicodeEncoding;
    this.isMemoryStream = (object) this.stream.GetType() == (object) typeof (fv);
  }

  public fv BaseStream() => this.stream;

  public void Close() => this.Dispose(true);

  /// <summary>
  /// Detaches the stream before calling cew on it, so the reader already counts as closed while
  /// that runs. The other fields are cleared even when e is false.
  /// </summary>
  private void Dispose(bool e)
  {
    if (e)
    {
      fv current = this.stream;
      this.stream = (fv) null;
      current?.cew();
    }
    this.stream = (fv) null;
    this.buffer = (byte[]) null;
    this.decoder = (Decoder) null;
    this.charBytes = (byte[]) null;
    this.singleChar = (char[]) null;
    this.charBuffer = (char[]) null;
  }

  void IDisposable.Dispose() => this.Dispose(true);

  /// <summary>
  /// Returns -1 when axm() is false. Otherwise it reads one char and restores the saved position,
  /// so the stream does not advance.
  /// </summary>
  public int PeekChar()
  {
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    if (!this.stream.axm())
      return -1;
    long position = this.stream.cfc();
    int num = this.Read();
    this.stream.axl(position);
    return num;
  }

  public int Read()
  {
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    return this.InternalReadOneChar();
  }

  /// <summary>
  /// Any nonzero byte counts as true.
  /// </summary>
  public bool ReadBoolean()
  {
    this.FillBuffer(1);
    return this.buffer[0] > (byte) 0;
  }

  /// <summary>
  /// Reads straight from axo() without the buffer; a return of -1 marks end of stream.
  /// </summary>
  public byte ReadByte()
  {
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    int num = this.stream.axo();
    if (num == -1)
      throw new Exception(ResourceStrings.aci(-775514916));
    return (byte) num;
  }

  public sbyte ReadSByte()
  {
    this.FillBuffer(1);
    return (sbyte) this.buffer[0];
  }

  public char ReadChar()
  {
    int num = this.Read();
    if (num == -1)
      throw new Exception(ResourceStrings.aci(-775514916));
    return (char) num;
  }

  public short ReadInt16()
  {
    this.FillBuffer(2);
    // Little-endian: bytes 0x34 then 0x12 give 0x1234.
    return (short) ((int) this.buffer[0] | (int) this.buffer[1] << 8);
  }

  public ushort ReadUInt16()
  {
    this.FillBuffer(2);
    return (ushort) ((uint) this.buffer[0] | (uint) this.buffer[1] << 8);
  }

  public int ReadInt32()
  {
    // The exact-fv path reads the int from the stream itself and leaves buffer untouched.
    if (this.isMemoryStream)
      return this.stream.cfb();
    this.FillBuffer(4);
    return (int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16 | (int) this.buffer[3] << 24;
  }

  public uint ReadUInt32()
  {
    this.FillBuffer(4);
    return (uint) ((int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16) | (uint) this.buffer[3] << 24;
  }

  public long ReadInt64()
  {
    this.FillBuffer(8);
    uint num1 = (uint) ((int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16) | (uint) this.buffer[3] << 24;
    uint num2 = (uint) ((int) this.buffer[4] | (int) this.buffer[5] << 8 | (int) this.buffer[6] << 16) | (uint) this.buffer[7] << 24;
    // Two 32-bit halves with the low word first: bytes 01 00 00 00 02 00 00 00 give
    // 0x0000000200000001.
    return (long) num2 << 32 | (long) num1;
  }

  public ulong ReadUInt64()
  {
    this.FillBuffer(8);
    uint num1 = (uint) ((int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16) | (uint) this.buffer[3] << 24;
    uint num2 = (uint) ((int) this.buffer[4] | (int) this.buffer[5] << 8 | (int) this.buffer[6] << 16) | (uint) this.buffer[7] << 24;
    return (ulong) num2 << 32 | (ulong) num1;
  }

  public float ReadSingle()
  {
    this.FillBuffer(4);
    uint num = (uint) ((int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16) | (uint) this.buffer[3] << 24;
    // Reinterprets the bits through the overlapping struct fields instead of converting
    // numerically, so 0x3F800000 reads as 1.0f.
    PrimitiveReader.FloatBits bits = default (PrimitiveReader.FloatBits);
    bits.Bits = num;
    return bits.Single;
  }

  public double ReadDouble()
  {
    this.FillBuffer(8);
    uint num1 = (uint) ((int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16) | (uint) this.buffer[3] << 24;
    uint num2 = (uint) ((int) this.buffer[4] | (int) this.buffer[5] << 8 | (int) this.buffer[6] << 16) | (uint) this.buffer[7] << 24;
    return BitConverter.Int64BitsToDouble((long) num2 << 32 | (long) num1);
  }

  /// <summary>
  /// Follows decimal's four-int layout, where the sign is the top bit of flags and the scale is
  /// bits 16 to 23. Flags 0x80020000 with lo 12345 give -123.45. A scale above 28 makes the decimal
  /// constructor throw.
  /// </summary>
  private static decimal ToDecimal(int lo, int mid, int hi, int flags)
  {
    bool isNegative = (flags & int.MinValue) != 0;
    byte scale = (byte) (flags >> 16);
    return new decimal(lo, mid, hi, isNegative, scale);
  }

  /// <summary>
  /// Expects at least 16 bytes and reads four little-endian ints in lo, mid, hi, flags order.
  /// </summary>
  internal static decimal DecimalFromBytes(byte[] e)
  {
    int lo = (int) e[0] | (int) e[1] << 8 | (int) e[2] << 16 | (int) e[3] << 24;
    int mid = (int) e[4] | (int) e[5] << 8 | (int) e[6] << 16 | (int) e[7] << 24;
    int hi = (int) e[8] | (int) e[9] << 8 | (int) e[10] << 16 | (int) e[11] << 24;
    int flags = (int) e[12] | (int) e[13] << 8 | (int) e[14] << 16 | (int) e[15] << 24;
    return PrimitiveReader.ToDecimal(lo, mid, hi, flags);
  }

  public decimal ReadDecimal()
  {
    this.FillBuffer(16);
    return PrimitiveReader.DecimalFromBytes(this.buffer);
  }

  /// <summary>
  /// The 7-bit prefix gives the length in bytes, not chars. The bytes are read and decoded in
  /// chunks of at most 128. A string that arrives in one read is built directly, and longer ones
  /// are appended chunk by chunk. Because the decoder is not flushed, a multi-byte sequence split
  /// across chunks still decodes correctly.
  /// </summary>
  public string ReadString()
  {
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    int num1 = this.Read7BitEncodedInt();
    if (num1 < 0)
      throw new IOException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.aci(-775514932)), num1);
    if (num1 == 0)
      return string.Empty;
    if (this.charBytes == null)
      this.charBytes = new byte[128];
    if (this.charBuffer == null)
      this.charBuffer = new char[this.maxCharsSize];
    StringBuilder stringBuilder = (StringBuilder) null;
    int num2 = 0;
    do
    {
      // A 300-byte string is requested as 128, 128 and then 44 bytes, assuming each read returns
      // everything it asked for.
      int num3 = num1 - num2 > 128 ? 128 : num1 - num2;
      int num4 = this.stream.axl(this.charBytes, 0, num3);
      // A zero-byte read before the declared length is reached means the stream ended early.
      if (num4 == 0)
        throw new Exception(ResourceStrings.aci(-775514916));
      int count = this.decoder.GetChars(this.charBytes, 0, num4, this.charBuffer, 0);
      if (num2 == 0 && num4 == num1)
        return new string(this.charBuffer, 0, count);
      if (stringBuilder == null)
        stringBuilder = new StringBuilder(num1);
      stringBuilder.Append(this.charBuffer, 0, count);
      num2 += num4;
    }
    while (num2 < num1);
    return stringBuilder.ToString();
  }

  public int Read(char[] e, int o, int count)
  {
    if (e == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775514899), ResourceStrings.aci(-775514984));
    if (o < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775515002), ResourceStrings.aci(-775514947));
    if (count < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775514796), ResourceStrings.aci(-775514947));
    if (e.Length - o < count)
      throw new ArgumentException(ResourceStrings.aci(-775514813));
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    return this.InternalReadChars(e, o, count);
  }

  /// <summary>
  /// Asks for one byte per remaining char, or two under UTF-16, capped at 128, and loops until
  /// count chars are decoded. If the stream runs dry, it returns how many chars were read. For
  /// example, 100 chars under UTF-16 request 200 bytes, which is capped to 128.
  /// </summary>
  private int InternalReadChars(char[] e, int o, int count)
  {
    int charsRemaining = count;
    if (this.charBytes == null)
      this.charBytes = new byte[128];
    while (charsRemaining > 0)
    {
      int numBytes = charsRemaining;
      if (this.is2BytesPerChar)
        numBytes <<= 1;
      if (numBytes > 128)
        numBytes = 128;
      int charsRead;
      // For an exact fv, cff advances the stream and decoding reads from the array returned by
      // cex(), starting at the index noted before, so nothing is copied into charBytes.
      if (this.isMemoryStream)
      {
        fv memoryStream = this.stream;
        int index = memoryStream.cey();
        numBytes = memoryStream.cff(numBytes);
        if (numBytes == 0)
          return count - charsRemaining;
        charsRead = this.decoder.GetChars(memoryStream.cex(), index, numBytes, e, o);
      }
      else
      {
        numBytes = this.stream.axl(this.charBytes, 0, numBytes);
        if (numBytes == 0)
          return count - charsRemaining;
        charsRead = this.decoder.GetChars(this.charBytes, 0, numBytes, e, o);
      }
      charsRemaining -= charsRead;
      o += charsRead;
    }
    return count;
  }

  /// <summary>
  /// Feeds one byte at a time (two under UTF-16) to the decoder until it yields a char, so a
  /// multi-byte UTF-8 character takes several rounds; -1 means end of stream. If decoding throws
  /// while axm() is true, the position moves back to where this call began before the exception is
  /// rethrown.
  /// </summary>
  private int InternalReadOneChar()
  {
    int num1 = 0;
    long pos = 0L;
    if (this.stream.axm())
      pos = this.stream.cfc();
    if (this.charBytes == null)
      this.charBytes = new byte[128];
    if (this.singleChar == null)
      this.singleChar = new char[1];
    while (num1 == 0)
    {
      int num2 = this.is2BytesPerChar ? 2 : 1;
      int num3 = this.stream.axo();
      this.charBytes[0] = (byte) num3;
      if (num3 == -1)
        num2 = 0;
      if (num2 == 2)
      {
        int num4 = this.stream.axo();
        this.charBytes[1] = (byte) num4;
        // A lone trailing byte under UTF-16 is still passed to the decoder, with a count of 1.
        if (num4 == -1)
          num2 = 1;
      }
      if (num2 == 0)
        return -1;
      try
      {
        num1 = this.decoder.GetChars(this.charBytes, 0, num2, this.singleChar, 0);
      }
      catch
      {
        if (this.stream.axm())
          this.stream.axl(pos - this.stream.cfc(), SeekOrigin.Current);
        throw;
      }
    }
    return (int) this.singleChar[0];
  }

  public char[] ReadChars(int e)
  {
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    if (e < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775514772), ResourceStrings.aci(-775514947));
    char[] e1 = new char[e];
    int num = this.InternalReadChars(e1, 0, e);
    // When fewer chars were available the result is shortened; BlockCopy counts bytes, hence 2 *
    // num for two-byte chars.
    if (num != e)
    {
      char[] objArray = new char[num];
      Buffer.BlockCopy((Array) e1, 0, (Array) objArray, 0, 2 * num);
      e1 = objArray;
    }
    return e1;
  }

  public int Read(byte[] e, int o, int count)
  {
    if (e == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775514853), ResourceStrings.aci(-775514984));
    if (o < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775514858), ResourceStrings.aci(-775514947));
    if (count < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775514867), ResourceStrings.aci(-775514947));
    if (e.Length - o < count)
      throw new ArgumentException(ResourceStrings.aci(-775514813));
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    return this.stream.axl(e, o, count);
  }

  /// <summary>
  /// Loops because a single read may return fewer bytes than asked, and e is reused as the
  /// remaining count. At end of stream it stops early and returns a shorter array instead of
  /// throwing.
  /// </summary>
  public byte[] ReadBytes(int e)
  {
    if (e < 0)
      throw new ArgumentOutOfRangeException(ResourceStrings.aci(-775514824), ResourceStrings.aci(-775514947));
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    byte[] e1 = new byte[e];
    int index = 0;
    do
    {
      int num = this.stream.axl(e1, index, e);
      if (num != 0)
      {
        index += num;
        e -= num;
      }
      else
        break;
    }
    while (e > 0);
    if (index != e1.Length)
    {
      byte[] destinationArray = new byte[index];
      Buffer.BlockCopy((Array) e1, 0, (Array) destinationArray, 0, index);
      e1 = destinationArray;
    }
    return e1;
  }

  /// <summary>
  /// Reads exactly e bytes into the start of buffer or throws at end of stream, and e must not
  /// exceed the buffer length. A single byte comes from axo(), which signals the end with -1, while
  /// larger counts loop over axl until the buffer is filled.
  /// </summary>
  private void FillBuffer(int e)
  {
    int index1 = 0;
    int num = 0;
    if (this.stream == null)
      throw new Exception(ResourceStrings.aci(-775515090));
    if (e == 1)
    {
      num = this.stream.axo();
      if (num == -1)
        throw new Exception(ResourceStrings.aci(-775514916));
      this.buffer[0] = (byte) num;
    }
    else
    {
      do
      {
        num = this.stream.axl(this.buffer, index1, e - index1);
        if (num == 0)
          throw new Exception(ResourceStrings.aci(-775514916));
        index1 += num;
      }
      while (index1 < e);
    }
  }

  /// <summary>
  /// Each byte adds its low 7 bits, least significant group first, and a set high bit means another
  /// byte follows. The value 300 arrives as 0xAC 0x02, which is 44 plus 2 × 128. A sixth byte,
  /// reached when the shift hits 35, throws FormatException.
  /// </summary>
  internal int Read7BitEncodedInt()
  {
    int num1 = 0;
    int num2 = 0;
    byte num3;
    do
    {
      if (num2 == 35)
        throw new FormatException(ResourceStrings.aci(-775514825));
      num3 = this.ReadByte();
      num1 |= ((int) num3 & (int) sbyte.MaxValue) << num2;
      num2 += 7;
    }
    while (((int) num3 & 128) != 0);
    return num1;
  }

  /// <summary>
  /// Both fields sit at offset 0, so writing Bits and reading Single reinterprets the same four
  /// bytes.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  private struct FloatBits
  {
    [FieldOffset(0)]
    public float Single;
    [FieldOffset(0)]
    public uint Bits;
  }
}
/// <summary>
/// Tag 1 record holding a parent of type fx, a name and an enabled flag.
/// </summary>
internal sealed class Descriptor : ByteTagBase
{
  private fx parent;
  private string name;
  private bool enabled;

  public Descriptor()
  {
  }

  public fx Parent() => this.parent;

  public void Parent(fx e) => this.parent = e;

  public string Name() => this.name;

  public void Name(string e) => this.name = e;

  public bool Enabled() => this.enabled;

  public void Enabled(bool e) => this.enabled = e;

  public override byte Tag => 1;
}
/// <summary>
/// Keeps only the top eight bits: 0x12345678 gives 0x12000000.
/// </summary>
internal static class BitMasks
{
  public static int HighByte(int e) => e & -16777216;
}
/// <summary>
/// Holds license status, key, activation flag, issue and expiration dates, and contact fields, with
/// private setters so only this class changes them. Its loaders cast whatever cae returns to the
/// expected type, so a result of another type throws InvalidCastException.
/// </summary>
internal sealed class LicenseInfo
{
  private static readonly int[] keyMaterial = new int[8]
  {
    0,
    0,
    0,
    0,
    0,
    0,
    0,
    0
  };
  internal static readonly string DataFolder = Path.Combine(IOUtility.GetAppDataFolder(null), ResourceStrings.aci(-775512962));
  private fz status;
  private string key;
  private bool isActivated;
  private DateTime issued;
  private DateTime expiration;
  private string email;
  private string owner;
  /// <summary>
  /// Static fields initialise in declaration order, so referenceDate is already set when Load runs
  /// for instance on the next line.
  /// </summary>
  private static readonly DateTime referenceDate = LicenseInfo.ReadReferenceDate();
  private static LicenseInfo instance = LicenseInfo.Load();

  private LicenseInfo()
  {
  }

  public fz Status() => this.status;

  private void Status(fz e) => this.status = e;

  public string Key() => this.key;

  private void Key(string e) => this.key = e;

  public bool IsActivated() => this.isActivated;

  private void IsActivated(bool e) => this.isActivated = e;

  public DateTime Issued() => this.issued;

  private void Issued(DateTime e) => this.issued = e;

  public DateTime Expiration() => this.expiration;

  private void Expiration(DateTime e) => this.expiration = e;

  public string Email() => this.email;

  private void Email(string e) => this.email = e;

  public string Owner() => this.owner;

  private void Owner(string e) => this.owner = e;

  /// <summary>
  /// True for Trial or TrialExpired status, but only while the license is not activated.
  /// </summary>
  public bool IsTrial() => (this.Status() == fz.Trial || this.Status() == fz.TrialExpired) && !this.IsActivated();

  /// <summary>
  /// True when the running WPF application's assembly full name equals the stored string, otherwise
  /// falls back to IsTrial. With no Application.Current the left side is null, so the comparison
  /// fails unless that string is also null.
  /// </summary>
  public bool IsLicensedApp()
  {
    if (Application.Current?.GetType().Assembly.FullName == ResourceStrings.aci(-775512980))
      return true;
    return this.IsTrial();
  }

  /// <summary>
  /// Zero once activated or past expiration, otherwise the whole days left plus one: 2.5 days
  /// remaining gives 3, and 0.2 gives 1.
  /// </summary>
  public int DaysRemaining() => this.IsActivated() || this.Expiration() < DateTime.Now ? 0 : (int) (this.Expiration() - DateTime.Now).TotalDays + 1;

  public static LicenseInfo Instance() => LicenseInfo.instance;

  /// <summary>
  /// Rejects null so Instance() never starts returning null after a replacement.
  /// </summary>
  internal static void SetInstance(LicenseInfo e)
  {
    if (e == null)
      throw new ArgumentNullException(ResourceStrings.aci(-775512867));
    LicenseInfo.instance = e;
  }

  /// <summary>
  /// Passes the key as the single argument to cae on the embedded stream and casts the result to
  /// LicenseInfo.
  /// </summary>
  public static LicenseInfo FromKey(string e) => (LicenseInfo) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "", new object[1]
  {
    (object) e
  });

  public bool IsActivatedCheck() => this.IsActivated();

  private static void WriteElements(XElement e, string[] o)
  {
    ResourceLoader.GetCache().rq(ResourceLoader.GetResourceStream(), "", new object[2]
    {
      (object) e,
      (object) o
    });
  }

  private static LicenseInfo Load() => (LicenseInfo) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "lc@)d^qmn*", (object[]) null);

  internal static LicenseInfo LoadDefault() => (LicenseInfo) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "[F`F=^qmn*", (object[]) null);

  /// <summary>
  /// Hands this instance as the single argument to rq on the embedded stream.
  /// </summary>
  internal void Save()
  {
    ResourceLoader.GetCache().rq(ResourceLoader.GetResourceStream(), "", new object[1]
    {
      (object) this
    });
  }

  private static LicenseInfo LoadAlternate() => (LicenseInfo) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "DVrIS^qmn*", (object[]) null);

  private static DateTime ReadReferenceDate() => (DateTime) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "^<4I9^qmn*", (object[]) null);

  private static DateTime? ReadFirstDate() => (DateTime?) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "+4A0L^qmn*", (object[]) null);

  private static void WriteDate(DateTime e)
  {
    ResourceLoader.GetCache().rq(ResourceLoader.GetResourceStream(), "", new object[1]
    {
      (object) e
    });
  }

  private static DateTime? ReadSecondDate() => (DateTime?) ResourceLoader.GetCache().cae(ResourceLoader.GetResourceStream(), "V;'#1^qmn*", (object[]) null);
}
/// <summary>
/// Gathers an optional offset, a byte list and a MemoryStream, and Reset returns all three to an
/// empty state.
/// </summary>
internal sealed class ResultBuffer
{
  private uint? offset;
  private List<byte> bytes = new List<byte>();
  private MemoryStream stream = new MemoryStream();

  public ResultBuffer()
  {
  }

  public uint? Offset() => this.offset;

  public void Offset(uint? e) => this.offset = e;

  public List<byte> Bytes() => this.bytes;

  public MemoryStream Stream() => this.stream;

  public void Reset()
  {
    this.offset = new uint?();
    this.bytes.Clear();
    // The old stream is disposed and replaced, so a stream obtained earlier from Stream() is
    // unusable after Reset. Bytes() keeps returning the same list, now cleared.
    this.stream.Dispose();
    this.stream = new MemoryStream();
  }
}
