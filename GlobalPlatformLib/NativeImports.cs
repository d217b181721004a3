// Declarations of the native library that is not here. This assembly was the managed half of a
// mixed-mode C++ build (32-bit): Module1 and the std.* and Dranolin.cwstring structs call a native
// library linked into the same image, the C++ run time's start-up helpers, and the Windows, C
// run-time and OpenSSL functions it used. That library is not rebuilt. This file
// holds only what the code needs to compile: its types as opaque structs with the members the
// code touches, and its functions and globals as extern declarations. They hold no code; no job
// calls them, and a call would fail with DllNotFoundException or EntryPointNotFoundException.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// Like the other structs below marked NativeCppClass and DebugInfoInPDB, this stands for a C++
/// type whose layout only native code knows, so it is used only through pointers. An empty C#
/// struct has sizeof 1, so the pointer must reach storage sized by the native side. GetLocalTime,
/// for instance, writes the sixteen bytes of a SYSTEMTIME through it.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _SYSTEMTIME { }
/// <summary>
/// The memory behind this pointer must keep one address from InitializeCriticalSection until
/// DeleteCriticalSection and must never be copied. That means native or pinned memory, not a field
/// of a managed object the garbage collector can move.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _RTL_CRITICAL_SECTION { }
/// <summary>
/// ASN1_TIME_print takes this type; in OpenSSL it is the structure behind ASN1_TIME values as well
/// as other ASN.1 strings.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct asn1_string_st { }
/// <summary>
/// Handle type for an OpenSSL BIO. BIO_new returns one, BIO_read and ASN1_TIME_print use it, and
/// BIO_free releases it.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct bio_st { }
/// <summary>
/// BIO_s_mem returns a pointer to this method table, and BIO_new uses it to choose the in-memory
/// kind of BIO.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct bio_method_st { }
/// <summary>
/// Only X509_verify_cert takes this context, and only by pointer. The certificate, trust store and
/// verification result all sit inside it on the OpenSSL side.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct x509_store_ctx_st { }
/// <summary>
/// Its only member is the default value 0. Module1.__native_startup_state has no initializer and so
/// starts as __uninitialized.
/// </summary>
internal enum __enative_startup_state { __uninitialized }

namespace CrtImplementationDetails
{
	/// <summary>
	/// RunInitialization takes a pointer to this type. Since the C# struct is empty, that pointer
	/// must come from storage allocated by native code.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LanguageSupport { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct GCRoot { }
	/// <summary>
	/// Only the nested State enum is used, as the type of Module1's four progressState fields.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Progress
	{
		/// <summary>
		/// NotStarted is the only named value and equals 0, so progressStateA through
		/// progressStateD start as NotStarted with no assignment. Any other number stored there has
		/// no name in this enum.
		/// </summary>
		internal enum State { NotStarted }
	}
}

namespace Dranolin
{
	/// <summary>
	/// InitByteBufferStorage, the Append calls, GetByteAt, AreByteBuffersEqual, ReleaseByteBuffer
	/// and TransmitCommand all take this buffer by pointer. None of them takes it by value.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ByteBuffer { }
	/// <summary>
	/// Code inside this namespace, or any namespace nested in it, resolves a bare Exception to this
	/// struct before the using System import is consulted, so such code must write
	/// System.Exception. Module1 is in the global namespace, and its ThrowModule declarations name
	/// System.Exception in full.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Exception { }
}

namespace Dranolin.Data
{
	/// <summary>
	/// FindAttribute returns a pointer to this type, and GetNodeSetIteratorCurrent returns a
	/// pointer to a slot that holds one. DestroyAttribute takes it directly.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynamicDataAttribute
	{
		/// <summary>
		/// String is 0 and Uint is 1. FindAttribute passes the value as a four-byte int, so a cast
		/// such as (AttributeType)2 still crosses the boundary but matches neither name.
		/// </summary>
		internal enum AttributeType { String, Uint }
	}
	/// <summary>
	/// DestroyDataObject, FindAttribute, ReadStringAttribute and the Set attribute calls take this
	/// object first. GetAttributeIteratorCurrent yields a DynamicDataObject**, which has to be
	/// dereferenced once more to get the object pointer those calls expect.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynamicDataObject { }
}

namespace Dranolin.Log
{
	/// <summary>
	/// Only double pointers to this type appear. ConstructLogList and ewh take Log**, and
	/// GetLogCurrent returns one, each addressing a slot that holds a Log pointer.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Log { }
	/// <summary>
	/// ConstructServiceController takes a pointer to a dispatcher as its third argument.
	/// DispatchLogMessageUnlocked takes one as its first, followed by a LogMessage pointer and an
	/// int.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogDispatcher { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogMessage { }
}

namespace Dranolin.Net
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Socket { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SocketNamedPipe { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SocketNative { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SSLSocket { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SSLSocketNoSSL { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SSLSocketOpenSSL { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SSLSocketOpenSSLN { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SIP2 { }
}

namespace Dranolin.Security
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct RSAKey { }
}

namespace Dranolin.Security.SmartCard
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SmartCardHandler
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _SmartCardHandler { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SmartCardReader { }
}

namespace Dranolin.Security.SmartCard.GlobalPlatform
{
	/// <summary>
	/// InstallCapFile takes a pointer to this file along with a GlobalPlatformService pointer, a
	/// byte and an int.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CAPFile { }
	/// <summary>
	/// DestroySecureChannel is the only declaration that takes this type.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct GPSecureChannel { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct GlobalPlatformService
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct Application { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct CPLC { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct ExecutableLoadFile { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct IssuerSecurityDomain { }
	}
}

namespace Dranolin.Threading
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Mutex { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct MutexGlobal { }
	/// <summary>
	/// StartThread, StopThread, ReleaseThread and DestroyThread take a Thread pointer.
	/// ConstructThreadList takes Thread** and GetThreadCurrent returns one, so an element reached
	/// that way has to be dereferenced to get the Thread itself.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Thread { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ThreadContainer { }
}

namespace Dranolin.Time
{
	/// <summary>
	/// Scheduler entries travel as raw addresses through the copy, destroy, construct and
	/// GetSchedulerEntryBegin calls. Because this C# struct is one byte wide, ++ or indexing on a
	/// SchedulerEntry* moves one byte rather than one native entry. Element addresses therefore
	/// have to come from those calls.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntry { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Time { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct TimerSecEventDriven
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _TimerSecEventDriven { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct TTLTimer { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct TTLTimerSec { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Scheduler { }
}

namespace Dranolin.Win32
{
	/// <summary>
	/// Module1.currentService holds a pointer to this type. DispatchServiceMain and
	/// DispatchServiceHandler take one as their first argument, and ConstructServiceController as
	/// its second.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceBase { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceControlManager { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceController { }
}

namespace std
{
	/// <summary>
	/// GetCString is the only declaration that takes this type, and it returns an sbyte*, a pointer
	/// to 8-bit characters.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct AnsiString { }
	/// <summary>
	/// Several Construct calls take a pointer to this as their last argument, after the iterator
	/// pointer and a second value.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Container_base_aux { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Iterator_base_aux { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Aux_cont { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Range_checked_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Scalar_ptr_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Undefined_move_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct random_access_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct locale
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct facet { }
	}
	/// <summary>
	/// Module1.facetListHead points at a node of this type, and DisposeFacetNode takes one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Fac_node { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct logic_error { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct runtime_error { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct AttributeList { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct AttributeListIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ByteBufferVector { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CommandList { }
	/// <summary>
	/// EqualsStringIterator compares two of these and returns a one-byte bool.
	/// GetStringIteratorCurrent returns the cwstring pointer an iterator currently refers to.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CwstringIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DataListAllocator { }
	/// <summary>
	/// EqualsAttributeIterator compares two of these. GetAttributeIteratorCurrent reads the
	/// DynamicDataObject** slot at an iterator's position.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DataObjectIterator { }
	/// <summary>
	/// ConstructTaskIterator builds a DiContainer.iterator from an int and a container pointer, and
	/// GetTaskIteratorValue returns the DiNodeValue pointer at it. ClearTree takes the container
	/// itself.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DiContainer
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DiNodeValue { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct EntryIterator { }
	/// <summary>
	/// ConstructLogTreeIterator builds an iterator from a node and the list, and
	/// GetLogTreeIteratorValue reads an EntryIterator pointer through it.
	/// EqualsLogTreeConstIterator compares const iterators, while ClearEntryList and
	/// GetBeginNodePointer take the list.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct EntryList
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct HandleList { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct HandleListIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IntArrayBase { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IntVector { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IntVectorIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IteratorBase { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogEntryIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogEntryList { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogMessageVector { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogPair { }
	/// <summary>
	/// DestroyNode and DeallocateNode take a node of this type together with a DataListAllocator
	/// pointer; DeallocateNode also takes an int. GetNextNode has an overload for this node
	/// pointer.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NodeListBase
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
	}
	/// <summary>
	/// ConstructNodeSetIterator builds a NodeSetIterator from an int and the set.
	/// EqualsNodeSetIterator and GetNodeSetIteratorCurrent work on GgIterator instead, the latter
	/// yielding a DynamicDataAttribute** slot.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NodeSet
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct GgIterator { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct NodeSetIterator { }
	}
	/// <summary>
	/// ConstructNodeIterator builds an iterator from a node and the tree. GetNodeIteratorValue
	/// returns the NodeValue pointer it refers to.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NodeTree
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct NodeValue { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntryConstIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntryIterator { }
	/// <summary>
	/// GetSchedulerCount and GetSchedulerCapacity return uint sizes of this vector, and
	/// ReserveSchedulerList takes a uint. The copy, destroy and clear calls that work on entries
	/// also take this vector as their first argument.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntryVector { }
	/// <summary>
	/// GetReaderPresence takes this list and a cwstring pointer and returns a void*.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SmartCardList { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct StringVectorIterator { }
}

namespace CrtImplementationDetails
{
	internal sealed class ThisModule { }
}

internal partial class Module1
{
	/// <summary>
	/// The native half was linked into this assembly's own image, which holds no native code here.
	/// </summary>
	internal const string NativeLibrary = "GlobalPlatformLib.dll";

	// Globals of the native library and of the C++ run time's start-up code.
	internal static uint __native_dllmain_reason;
	/// <summary>
	/// Module1's fields are managed statics. Each starts at zero, false or null, and native code
	/// can see one only if its address is passed across explicitly.
	/// </summary>
	internal static uint __native_vcclrit_reason;
	/// <summary>
	/// Static fields start at zero, which here is __uninitialized, the enum's only named value.
	/// </summary>
	internal static __enative_startup_state __native_startup_state;
	internal static bool perProcessInitialized;
	internal static bool nativeInitialized;
	internal static bool nativeStarted;
	internal static bool initialized;
	internal static bool domainFlag;
	/// <summary>
	/// Being int, exitRequested and exitFlag can be changed with Interlocked.Exchange or
	/// CompareExchange, which have int overloads but none for bool.
	/// </summary>
	internal static int exitRequested;
	internal static int exitFlag;
	/// <summary>
	/// Both counts start at 0. Interlocked.Increment and Decrement keep each change whole when
	/// several threads update them.
	/// </summary>
	internal static int moduleReferenceCount;
	internal static int lockReferenceCount;
	internal static CrtImplementationDetails.Progress.State progressStateA;
	internal static CrtImplementationDetails.Progress.State progressStateB;
	internal static CrtImplementationDetails.Progress.State progressStateC;
	internal static CrtImplementationDetails.Progress.State progressStateD;
	internal static unsafe void* lockHandle;
	// The exit lists hold delegate*<void> entries; they are typed void* because Mono aborts when it
	// reflects over a field whose type is a function pointer.
	internal static unsafe void* onExitBegin;
	/// <summary>
	/// onExitEnd marks the end of the list that begins at onExitBegin. Both start null, so an
	/// untouched list is empty. An entry is invoked by casting it back, as in
	/// ((delegate*&lt;void&gt;)entry)().
	/// </summary>
	internal static unsafe void* onExitEnd;
	internal static uint exitListSize;
	/// <summary>
	/// The app-domain exit list has its own begin, end and count fields of the same types as
	/// onExitBegin, onExitEnd and exitListSize, all starting null or 0.
	/// </summary>
	internal static unsafe void* __onexitbegin_app_domain;
	internal static unsafe void* __onexitend_app_domain;
	internal static uint __exit_list_size_app_domain;
	/// <summary>
	/// Starts null. DisposeFacetNode takes a node of the same type.
	/// </summary>
	internal static unsafe std._Fac_node* facetListHead;
	/// <summary>
	/// Starts null. It has the CServiceBase* type that DispatchServiceMain, DispatchServiceHandler
	/// and ConstructServiceController take.
	/// </summary>
	internal static unsafe Dranolin.Win32.CServiceBase* currentService;
	internal static unsafe int* cryptoLocks;

	/// <summary>
	/// Kernel32, winmm, advapi32 and ws2_32 imports leave CallingConvention at its default, Winapi,
	/// which is stdcall on 32-bit Windows and matches these APIs. GetTickCount64 returns
	/// milliseconds since the system started as a 64-bit count. A difference between two readings
	/// therefore does not wrap the way the 32-bit GetTickCount does after about 49.7 days.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern ulong GetTickCount64();
	/// <summary>
	/// Fills a SYSTEMTIME with the local date and time: sixteen bytes written through the pointer,
	/// laid out as eight 16-bit fields.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void GetLocalTime(_SYSTEMTIME* lpSystemTime);
	/// <summary>
	/// Sleep takes milliseconds. Zero gives up the rest of the current time slice, and 0xFFFFFFFF
	/// (INFINITE) never returns.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern void Sleep(uint dwMilliseconds);
	/// <summary>
	/// A critical section must be initialized once, by this call or the spin-count variant below,
	/// before any thread enters it. Initializing one that is still in use leaves its owner and
	/// waiters in an undefined state.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// Returns nonzero on success and zero on failure. The spin count is how many times a waiting
	/// thread spins before it blocks; it is ignored on single-processor machines.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* lpCriticalSection, uint dwSpinCount);
	/// <summary>
	/// Blocks until the calling thread owns the section. The owning thread may enter again without
	/// blocking, and each entry must be matched by its own LeaveCriticalSection.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// LeaveCriticalSection has to come from the thread that entered, once per enter. Putting it in
	/// a finally block keeps that pairing when an exception leaves the guarded code.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// Deleting is only allowed once no thread owns or waits on the section. After this call, the
	/// memory may be freed or initialized again.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// Win32 handles are passed as int in CloseHandle, WaitForSingleObject, ReleaseMutex,
	/// FlushFileBuffers and DisconnectNamedPipe. That carries a handle unchanged only in a 32-bit
	/// process. CloseHandle returns nonzero on success.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern int CloseHandle(int hObject);
	/// <summary>
	/// The timeout is in milliseconds, with 0xFFFFFFFF for no limit. The result is 0 when the
	/// object is signaled, 0x80 when a mutex was abandoned by a thread that ended while owning it,
	/// 0x102 on timeout, and 0xFFFFFFFF on failure.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern uint WaitForSingleObject(int hHandle, uint dwMilliseconds);
	/// <summary>
	/// Only the thread that owns the mutex can release it. A call from any other thread returns
	/// zero and leaves the mutex held.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern int ReleaseMutex(int hMutex);
	/// <summary>
	/// On a pipe handle, this waits until the other end has read everything written so far.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern int FlushFileBuffers(int hFile);
	/// <summary>
	/// Disconnecting a named pipe server end discards any data the client has not yet read. Calling
	/// FlushFileBuffers first, as the line above allows, keeps the client from losing the last
	/// writes.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern int DisconnectNamedPipe(int hNamedPipe);
	/// <summary>
	/// nSize and the result count UTF-16 units, including the terminator. If %X% expands to C:\d,
	/// then %X%\a becomes C:\d\a, and the call returns 7 (six units plus the terminator). A result
	/// larger than nSize means the buffer was too small and holds nothing usable. A result of zero
	/// means failure.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe uint ExpandEnvironmentStringsW(char* lpSrc, char* lpDst, uint nSize);
	/// <summary>
	/// Requests a system timer resolution in milliseconds and returns 0 on success. Each call must
	/// later be matched by timeEndPeriod with the same value.
	/// </summary>
	[DllImport("winmm.dll")] internal static extern uint timeBeginPeriod(uint uPeriod);
	/// <summary>
	/// Ends one request made by timeBeginPeriod. The finer resolution stays in force while any
	/// matching request remains open.
	/// </summary>
	[DllImport("winmm.dll")] internal static extern uint timeEndPeriod(uint uPeriod);
	/// <summary>
	/// Closes handles returned by the service control manager. Handles from CloseHandle's world are
	/// not accepted here, nor the other way round.
	/// </summary>
	[DllImport("advapi32.dll")] internal static extern int CloseServiceHandle(int hSCObject);
	/// <summary>
	/// A SOCKET handle is pointer-sized, and uint holds it only in a 32-bit process. After
	/// closesocket the value must not be used again, because Windows may hand the same number to a
	/// new socket.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern int closesocket(uint s);
	/// <summary>
	/// The error code is per thread and is overwritten by the next Winsock call. It has to be read
	/// right after the failing call, on the same thread.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern int WSAGetLastError();
	/// <summary>
	/// argp is both input and output. FIONBIO reads it as a flag that turns non-blocking mode on
	/// when nonzero, and FIONREAD writes into it the number of bytes waiting to be read. The result
	/// is 0 on success and SOCKET_ERROR (-1) otherwise.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern unsafe int ioctlsocket(uint s, int cmd, uint* argp);
	/// <summary>
	/// Converts a 16-bit value from network (big-endian) order to host order, which on x86 means
	/// swapping the two bytes. Port 8080 is 0x1F90 and arrives as the bytes 1F 90. Read as a
	/// little-endian ushort those bytes give 0x901F, and ntohs turns that back into 0x1F90.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern ushort ntohs(ushort netshort);

	/// <summary>
	/// C run-time and OpenSSL exports use Cdecl, where the caller pops the arguments; declaring
	/// them with the default convention would unbalance the stack on 32-bit x86. memset writes only
	/// the low byte of c into each of count bytes and returns dest.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* memset(void* dest, int c, uint count);
	/// <summary>
	/// Source and destination must not overlap, because the copy order is unspecified. Overlapping
	/// ranges go through memmove_s instead.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* memcpy(void* dest, void* src, uint count);
	/// <summary>
	/// Returns 0 on success and a nonzero error number when dest or src is null or when count
	/// exceeds numberOfElements. The bound is in bytes of room at dest.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int memmove_s(void* dest, uint numberOfElements, void* src, uint count);
	/// <summary>
	/// Counts the bytes before the first zero byte, so the string must end in one. A null pointer
	/// is not allowed.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint strlen(sbyte* str);
	/// <summary>
	/// Counts 16-bit UTF-16 units before the terminating zero unit, not user-visible characters. A
	/// character outside the basic plane counts as 2.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint wcslen(char* str);
	/// <summary>
	/// The exported name carries a leading underscore, so EntryPoint supplies it while the C#
	/// member drops it. The result is negative, zero or positive as string1 sorts before, equal to
	/// or after string2, ignoring ASCII case.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_stricmp")] internal static extern unsafe int stricmp(sbyte* string1, sbyte* string2);
	/// <summary>
	/// c must be EOF or a value from 0 to 255. An sbyte such as (sbyte)0xE9, which is -23, goes
	/// through byte first to become 233 before being passed.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern int isalnum(int c);
	/// <summary>
	/// Allocates num times size bytes, all set to zero, and returns null on failure. That memory
	/// goes back only through free; releasing it with the C++ delete is undefined behavior in C and
	/// C++.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* calloc(uint num, uint size);
	/// <summary>
	/// Passing null does nothing. Freeing the same address twice, or an address calloc did not
	/// return, is undefined behavior.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void free(void* memblock);
	/// <summary>
	/// This overload binds the same free export but takes the address as a 32-bit int. It matches
	/// the pointer form only in a 32-bit process.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void free(int memblock);
	/// <summary>
	/// Ends the process at once, without running atexit handlers or managed finally blocks, and
	/// never returns.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void abort();
	/// <summary>
	/// Returns seconds since the Unix epoch as a 64-bit count. When timer is not null, the same
	/// value is also stored through it.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe long _time64(long* timer);
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void _invalid_parameter_noinfo();
	/// <summary>
	/// Runs the C run time's registered exit handlers and flushes its streams without ending the
	/// process. Work done after it may find run-time state already torn down.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void _cexit();
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* _encode_pointer(void* ptr);
	/// <summary>
	/// @ lets the C# keyword new serve as a member name, and EntryPoint gives the exported symbol,
	/// since the C# name cannot be it. Memory from this call goes back through delete below, not
	/// through free.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??2@YAPAXI@Z")] internal static extern unsafe void* @new(uint size);
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z")] internal static extern unsafe void delete(void* p);

	/// <summary>
	/// Returns a method table owned by OpenSSL for in-memory BIOs. It is passed straight to BIO_new
	/// and never freed.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe bio_method_st* BIO_s_mem();
	/// <summary>
	/// Returns null on failure. A BIO created here, together with any data written into it, stays
	/// alive until BIO_free.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe bio_st* BIO_new(bio_method_st* type);
	/// <summary>
	/// Copies up to len bytes out of the BIO and returns how many were copied. An empty memory BIO
	/// returns 0 or -1, so a loop reading until the result is not positive stops when the data runs
	/// out.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int BIO_read(bio_st* b, void* data, int len);
	/// <summary>
	/// Returns 1 on success and 0 on failure. The pointer must not be used afterwards.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int BIO_free(bio_st* a);
	/// <summary>
	/// OpenSSL helpers such as BIO_pending and BIO_get_mem_data are C macros over BIO_ctrl, so from
	/// C# they are reached only through this call with the matching command number. The BIO arrives
	/// as an int, which carries its address only in a 32-bit process.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int BIO_ctrl(int bp, int cmd, int larg, void* parg);
	/// <summary>
	/// Writes a readable form of the time into the BIO and returns 1 on success, 0 on failure. The
	/// usual path is BIO_new(BIO_s_mem()), then this call, then BIO_read into a byte buffer, then
	/// BIO_free.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int ASN1_TIME_print(bio_st* fp, asn1_string_st* a);
	/// <summary>
	/// Returns 1 when the chain verifies and 0 when it does not. Some OpenSSL releases also return
	/// a negative value for errors that are not verification failures, so only a result of exactly
	/// 1 means success.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int X509_verify_cert(x509_store_ctx_st* ctx);
	/// <summary>
	/// Writes the 20-byte SHA-1 digest of n bytes at d into md and returns md. When md is null, the
	/// digest goes to a static buffer inside OpenSSL that the next such call from any thread
	/// overwrites.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe byte* SHA1(byte* d, uint n, byte* md);
	/// <summary>
	/// Frees the error strings that SSL_load_error_strings loaded. Error codes reported afterwards
	/// no longer map to text.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void ERR_free_strings();
	/// <summary>
	/// Releases OpenSSL's error queue for the thread with the given id. An id of 0 means the
	/// calling thread.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void ERR_remove_state(uint pid);
	/// <summary>
	/// Returns how many locks OpenSSL expects the locking callback to manage. Index n passed to
	/// that callback ranges from 0 to this count minus one.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern int CRYPTO_num_locks();
	/// <summary>
	/// The void* stands for a Cdecl function taking (int mode, int n, const char* file, int line);
	/// null removes the callback. If that function is a managed delegate, the delegate has to stay
	/// referenced for as long as OpenSSL can call it.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void CRYPTO_set_locking_callback(void* func);
	/// <summary>
	/// Releases memory that OpenSSL allocated and handed out. It is not interchangeable with free
	/// or delete.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void CRYPTO_free(void* ptr);
	/// <summary>
	/// Registers the ciphers and digests that SSL needs. It has to run before any SSL context is
	/// created, and it always returns 1.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern int SSL_library_init();
	/// <summary>
	/// Loads the text behind OpenSSL and SSL error codes; ERR_free_strings above releases it again.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void SSL_load_error_strings();
	/// <summary>
	/// Resets an SSL connection object so it can carry a new session, and returns 1 on success. The
	/// object arrives as an int, valid only in a 32-bit process.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern int SSL_clear(int s);
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void SSL_free(int ssl);
	/// <summary>
	/// An SSL context is reference-counted, and each SSL object made from it holds a reference. The
	/// context's memory goes only when this call and every SSL_free have dropped the count to zero.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void SSL_CTX_free(int ctx);

	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void _app_exit_callback();
	/// <summary>
	/// Takes a pointer to a static method with no arguments and no result, the same kind of entry
	/// the exit lists above keep as void*. The method has to be static; a pointer to it is made
	/// with &amp;MethodName inside unsafe code.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int _atexit_m_appdomain(delegate*<void> param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void _exit_callback();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* AllocateMemory(uint param1);
	/// <summary>
	/// The string setters and appenders come in pairs. The Ansi forms take sbyte*, 8-bit
	/// characters, and the Wide forms take char*, 16-bit UTF-16 units, each with a uint third
	/// argument. A managed string reaches the Wide forms through fixed (char* p = s), which pins it
	/// for the length of the call.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void AppendAnsiStringWithLength(Dranolin.cwstring* param1, sbyte* param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void AppendBuffer(Dranolin.ByteBuffer* param1, Dranolin.ByteBuffer* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void AppendByte(Dranolin.ByteBuffer* param1, byte param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void AppendBytes(Dranolin.ByteBuffer* param1, byte* param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void AppendWideStringWithLength(Dranolin.cwstring* param1, char* param2, uint param3);
	/// <summary>
	/// MarshalAs U1 reads the result as one byte. The default bool marshaling reads a four-byte
	/// BOOL, and stray upper bytes left by a one-byte native result would then turn false into
	/// true. Every bool-returning import below carries the same attribute.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool AreByteBuffersEqual(Dranolin.ByteBuffer* param1, Dranolin.ByteBuffer* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool AreStringsEqual(Dranolin.cwstring* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ClearEntryList(std.EntryList* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ClearSchedulerList(std.SchedulerEntryVector* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ClearStringList(std.ResourceHandle* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ClearThreadBuffer(std.IntArrayBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ClearTree(std.DiContainer* param1);
	/// <summary>
	/// CompareString and CompareStrings are separate exports: the first takes a uint third argument
	/// and the second an int.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CompareString(Dranolin.cwstring* param1, Dranolin.cwstring* param2, uint param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CompareStrings(Dranolin.cwstring* param1, Dranolin.cwstring* param2, int param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructAttributeIterator(std.AttributeListIterator* param1, int param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructLogEntries(std.LogEntryList* param1, Dranolin.Log.LogMessage* param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructLogList(std.HandleListIterator* param1, Dranolin.Log.Log** param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructLogTreeIterator(std.EntryList.iterator* param1, std.EntryList._Node* param2, std.EntryList* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructNodeIterator(std.NodeTree.iterator* param1, std.NodeTree._Node* param2, std.NodeTree* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructNodeSetIterator(std.NodeSet.NodeSetIterator* param1, int param2, std.NodeSet* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructSchedulerEntries(std.SchedulerEntryIterator* param1, Dranolin.Time.SchedulerEntry* param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructServiceController(Dranolin.Win32.CServiceController* param1, Dranolin.Win32.CServiceBase* param2, Dranolin.Log.LogDispatcher* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructStringIterator(std.StringVectorIterator* param1, int param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructTaskIterator(std.DiContainer.iterator* param1, int param2, std.DiContainer* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ConstructThreadList(std.IntVectorIterator* param1, Dranolin.Threading.Thread** param2, std._Container_base_aux* param3);
	/// <summary>
	/// Both CopyConstructSchedulerEntries overloads bind the same export. The second passes an
	/// address as a 32-bit int; in a 32-bit process both push the same four bytes, and in a 64-bit
	/// process the int form would cut the address in half. The same holds for the paired
	/// CopyConstructStrings, CopySchedulerEntries, CopyStrings, DestroySchedulerEntries and
	/// DestroyStrings overloads.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CopyConstructSchedulerEntries(std.SchedulerEntryVector* param1, Dranolin.Time.SchedulerEntry* param2, int param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CopyConstructSchedulerEntries(std.SchedulerEntryVector* param1, int param2, int param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CopyConstructStrings(std.ResourceHandle* param1, Dranolin.cwstring* param2, int param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int CopyConstructStrings(std.ResourceHandle* param1, int param2, int param3, int param4);
	/// <summary>
	/// This overload returns a SchedulerEntry* while the next one takes one and returns nothing. C#
	/// tells them apart by the type of the second parameter, and both call the export named
	/// CopySchedulerEntries.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Time.SchedulerEntry* CopySchedulerEntries(int param1, int param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void CopySchedulerEntries(int param1, Dranolin.Time.SchedulerEntry* param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.cwstring* CopyStrings(int param1, int param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void CopyStrings(int param1, Dranolin.cwstring* param2, int param3);
	/// <summary>
	/// With no MarshalAs, an object parameter marshals as a COM VARIANT wrapping the object.
	/// GetLockObject's object result is read back the same way.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void CreateLockHandle(object param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void cur(Dranolin.cwstring* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DeallocateNode(std.DataListAllocator* param1, std.NodeListBase._Node* param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DeallocateSchedulerEntries(std.ConvertibleOperand* param1, int param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DeallocateStrings(std.MoveOperand* param1, int param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyAttribute(Dranolin.Data.DynamicDataAttribute* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyDataObject(Dranolin.Data.DynamicDataObject* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyLockObject();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyNode(std.DataListAllocator* param1, std.NodeListBase._Node* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroySchedulerEntries(std.SchedulerEntryVector* param1, Dranolin.Time.SchedulerEntry* param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroySchedulerEntries(std.SchedulerEntryVector* param1, int param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroySecureChannel(Dranolin.Security.SmartCard.GlobalPlatform.GPSecureChannel* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyString(Dranolin.cwstring* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyStrings(std.ResourceHandle* param1, Dranolin.cwstring* param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyStrings(std.ResourceHandle* param1, int param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyThread(Dranolin.Threading.Thread* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DispatchLogMessageUnlocked(Dranolin.Log.LogDispatcher* param1, Dranolin.Log.LogMessage* param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint DispatchServiceHandler(Dranolin.Win32.CServiceBase* param1, uint param2, uint param3, void* param4, void* param5);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DispatchServiceMain(Dranolin.Win32.CServiceBase* param1, uint param2, sbyte** param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DisposeFacetNode(std._Fac_node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void djs(std.ResourceHandle* param1, std.ResourceHandle* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void djt(std.ResourceHandle* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dpd(std.MoveOperand* param1, std.MoveOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dpy(std.SwapOperand* param1, std.SwapOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dqg(std.ComparableOperand* param1, std.ComparableOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dqs(std.EqualityOperand* param1, std.EqualityOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void drt(std.OrderOperand* param1, std.OrderOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dsn(std.RangeOperand* param1, std.RangeOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dsx(std.DestructibleOperand* param1, std.DestructibleOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dtg(std.ConvertibleOperand* param1, std.ConvertibleOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dts(std.InitializableOperand* param1, std.InitializableOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dum(std.ResettableOperand* param1, std.ResettableOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dvi(std.StreamOperand* param1, std.StreamOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dvt(std.ClonableOperand* param1, std.ClonableOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dwe(std.HashOperand* param1, std.HashOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dwv(std.IndexOperand* param1, std.IndexOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void dxj(std.IteratorOperand* param1, std.IteratorOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void EmptyString(Dranolin.cwstring* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsAttributeIterator(std.DataObjectIterator* param1, std.DataObjectIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsLogEntryIterator(std.LogEntryIterator* param1, std.LogEntryIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsLogIterator(std.IteratorBase* param1, std.IteratorBase* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsLogTreeConstIterator(std.EntryList.const_iterator* param1, std.EntryList.const_iterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsNodeSetIterator(std.NodeSet.GgIterator* param1, std.NodeSet.GgIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsSchedulerIterator(std.SchedulerEntryConstIterator* param1, std.SchedulerEntryConstIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool EqualsStringIterator(std.CwstringIterator* param1, std.CwstringIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.Log** ewh(Dranolin.Log.Log** param1, Dranolin.Log.Log** param2, Dranolin.Log.Log** param3, std.SwapOperand* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void exa(std.CopyOperand* param1, std.CopyOperand* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataAttribute* FindAttribute(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, Dranolin.Data.DynamicDataAttribute.AttributeType param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void FreeMemory(void* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataObject** GetAttributeIteratorCurrent(std.DataObjectIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetBeginNodePointer(std.EntryList* param1);
	/// <summary>
	/// GetByteAt takes a uint index and returns a byte*. GetCharAt also takes a uint index but
	/// returns void*, so the caller casts its result to the character type before reading through
	/// it.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe byte* GetByteAt(Dranolin.ByteBuffer* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetCharAt(Dranolin.cwstring* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe sbyte* GetCString(std.AnsiString* param1);
	/// <summary>
	/// Returns a 64-bit count, the same width _time64 returns.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe long GetCurrentTimeSeconds();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe object GetLockObject();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.Log** GetLogCurrent(std.IteratorBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.LogMessage* GetLogEntryCurrent(std.LogEntryIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.EntryIterator* GetLogTreeIteratorValue(std.EntryList.iterator* param1);
	/// <summary>
	/// GetNextNode has an int overload for addresses held as 32-bit integers and a typed overload
	/// for NodeListBase nodes; both bind the same export. GetPreviousNode has only the int form.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetNextNode(int param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetNextNode(std.NodeListBase._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.NodeValue* GetNodeIteratorValue(std.NodeTree.iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataAttribute** GetNodeSetIteratorCurrent(std.NodeSet.GgIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetPreviousNode(int param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* GetReaderPresence(std.SmartCardList* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint GetSchedulerCapacity(std.SchedulerEntryVector* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint GetSchedulerCount(std.SchedulerEntryVector* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Time.SchedulerEntry* GetSchedulerEntryBegin(std.SchedulerEntryIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.cwstring* GetStringIteratorCurrent(std.CwstringIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint GetStringListCapacity(std.ResourceHandle* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.DiNodeValue* GetTaskIteratorValue(std.DiContainer.iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Threading.Thread** GetThreadCurrent(std.IntArrayBase* param1);
	/// <summary>
	/// Both return one-byte bools, read with MarshalAs U1 for the reason given at
	/// AreByteBuffersEqual.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool HasNativeInitializers();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool HasPerProcessInitializers();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void InitByteBufferStorage(Dranolin.ByteBuffer* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void InitializeCryptoLocks();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void InitString(Dranolin.cwstring* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void InstallCapFile(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService* param1, Dranolin.Security.SmartCard.GlobalPlatform.CAPFile* param2, byte param3, int param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void LockFacets(int param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ReadStringAttribute(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, Dranolin.cwstring* param3);
	/// <summary>
	/// A delegate argument marshals as a native function pointer that works only while the delegate
	/// object is alive. The caller keeps the EventHandler referenced for as long as native code may
	/// call it, since marshaling does not.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void RegisterDomainUnload(System.EventHandler param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ReleaseByteBuffer(Dranolin.ByteBuffer* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ReleaseLogMessageVector(std.LogMessageVector* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ReleaseResourceHandle(std.ResourceHandle* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ReleaseThread(Dranolin.Threading.Thread* param1);
	/// <summary>
	/// ReserveSchedulerList and ReserveStringList each take a uint count and return a one-byte
	/// bool.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool ReserveSchedulerList(std.SchedulerEntryVector* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool ReserveStringList(std.ResourceHandle* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void RunInitialization(CrtImplementationDetails.LanguageSupport* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void RunUninitialization();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetAnsiStringWithLength(Dranolin.cwstring* param1, sbyte* param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetListAttribute(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, std.ResourceHandle* param3, std.ResourceHandle* param4, byte param5, sbyte* param6);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetString(Dranolin.cwstring* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetStringAttribute(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, Dranolin.cwstring* param3, Dranolin.cwstring* param4, byte param5);
	/// <summary>
	/// The value goes by uint*, so it needs an address that does not move during the call, such as
	/// a local variable or a fixed block. The separate uint that follows is passed by value.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetUintAttribute(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, uint* param3, uint param4, byte param5);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void SetWideStringWithLength(Dranolin.cwstring* param1, char* param2, uint param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void StartThread(Dranolin.Threading.Thread* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void StopThread(Dranolin.Threading.Thread* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ThrowInitializationFailure();
	/// <summary>
	/// DllImport without a CharSet marshals a string as a zero-terminated ANSI copy in the system
	/// code page. Characters that code page cannot represent arrive replaced.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ThrowModuleLoadException(string param1, System.Exception param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ThrowModuleUnloadException(System.Exception param1, System.Exception param2);
	/// <summary>
	/// Every pointer argument must stay valid for the whole call. A managed byte array or string
	/// passed here goes through fixed so the garbage collector cannot move it while native code
	/// reads it.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void TransmitCommand(uint param1, Dranolin.ByteBuffer* param2, sbyte* param3, ushort param4, byte* param5);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void UnlockFacets(int param1);
}
