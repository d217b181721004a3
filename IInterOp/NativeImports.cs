// Declarations of the native library that is not here. This assembly was the managed half of a
// mixed-mode C++ build (64-bit): Module1 and the NativeBlock*, std.* and Dranolin.cwstring
// structs call a native library linked into the same image, and the Windows, C run-time and
// OpenSSL functions it used. That library is not rebuilt. This file holds only
// what the code needs to compile: its types as opaque structs with the members the code touches,
// and its functions and globals as extern declarations. They hold no code; no job calls them, and
// a call would fail with DllNotFoundException or EntryPointNotFoundException.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// Windows SYSTEMTIME, declared here with no fields, so C# sizeof gives one byte. GetLocalTime
/// writes the full native record, eight 16-bit fields or 16 bytes, through the pointer it gets, so
/// the caller must supply at least 16 bytes of memory.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _SYSTEMTIME { }
/// <summary>
/// Windows CRITICAL_SECTION, reached only through pointers by EnterCriticalSection,
/// LeaveCriticalSection and DeleteCriticalSection. It must be initialized on the native side before
/// the first Enter, and it must not be used again after Delete unless it is initialized anew.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct _RTL_CRITICAL_SECTION { }
/// <summary>
/// OpenSSL ASN1_STRING; ASN1_TIME_print reads one as a time value and writes its text form into a
/// BIO.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct asn1_string_st { }
/// <summary>
/// OpenSSL BIO handle. BIO_new makes one and BIO_free releases it, and each handle made must be
/// freed exactly once.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct bio_st { }
/// <summary>
/// OpenSSL BIO method table. BIO_s_mem returns one that the library owns, so the caller passes it
/// to BIO_new and never frees it.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct bio_method_st { }
/// <summary>
/// OpenSSL X509_STORE_CTX passed to X509_verify_cert. The context must already hold the
/// certificate, chain and trust store before that call, and after a failure it also holds the
/// error.
/// </summary>
[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
internal struct x509_store_ctx_st { }

namespace Dranolin
{
	/// <summary>
	/// Reached only through pointers. ger returns a uint from one, ges returns a byte pointer, gqe
	/// takes a uint and returns a byte pointer, gqi takes a byte pointer and a uint, and ini takes
	/// two of them.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ByteBuffer { }
	/// <summary>
	/// Inside Dranolin and every namespace nested in it, the bare name Exception finds this struct
	/// before any imported System.Exception, so a catch clause there must write System.Exception; a
	/// struct cannot be caught.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Exception { }
}

namespace Dranolin.Data
{
	/// <summary>
	/// gun takes one by pointer, and hoo, given a std.ej.ek, returns the address of a slot that
	/// holds a pointer to one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynamicDataAttribute { }
	/// <summary>
	/// The first argument of all four gtz overloads and of guo. gix, hol and iig work with
	/// DynamicDataObject**, that is, with slots holding pointers to these objects.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynamicDataObject { }
}

namespace Dranolin.DynToken
{
	/// <summary>
	/// The only type in this file that an extern takes by value, as gwe's second argument; with no
	/// fields it has a managed size of one byte.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynElementID { }
	/// <summary>
	/// The namespace and this type share the name, so code outside it writes
	/// Dranolin.DynToken.DynToken in full, as Module1 does. gvp and ing take pointers to it, hsr
	/// and iov return one from a std.VectorBase, and iis takes three with a std.DynTokenAllocator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DynToken { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SyncMessageToken { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SyncUserToken { }
}

namespace Dranolin.IPC
{
	/// <summary>
	/// hfm takes one by pointer and returns nothing.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IPCClientDirect { }
	/// <summary>
	/// Handled as slots of pointers. hts returns IpcRpc** from a std.IpcListBase, and ioi takes
	/// three IpcRpc** together with a std.IpcRpcPtrAllocator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IpcRpc { }
	/// <summary>
	/// hdn takes one by pointer and returns nothing.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SharedMemoryManager { }
}

namespace Dranolin.IPC.IPCInternal
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IPCToken { }
}

namespace Dranolin.IPC.IPCMaster
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IPCMasterThread { }
}

namespace Dranolin.Log
{
	/// <summary>
	/// Type and namespace share the name, and inside Dranolin the bare word Log finds the
	/// namespace, so the type is written Dranolin.Log.Log. gmc takes one, hrd returns Log** from a
	/// std.LogPtrConstIterator, and hxk takes a Log** as well.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Log { }
	/// <summary>
	/// Passed only as gvc's third argument.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogDispatcher { }
	/// <summary>
	/// gma takes one, and ine takes two. hrv returns one from a std.LogMessageConstIterator, hya
	/// takes one with such an iterator, and iol takes three with a std.LogMessageAllocator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogMessage { }
}

namespace Dranolin.Net
{
	/// <summary>
	/// Within Dranolin.Net this name hides System.Net.Sockets.Socket even where a using directive
	/// imports that namespace, because a type in the enclosing namespace is found before an
	/// imported one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Socket { }
	/// <summary>
	/// haj takes one by pointer and returns nothing.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SocketNamedPipe { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SSLSocketNoSSL { }
}

namespace Dranolin.Prod.SOG
{
	/// <summary>
	/// gwx takes one by pointer and returns nothing.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SyncClientResponseDomain { }
}

namespace Dranolin.Security
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct RSAKey { }
}

namespace Dranolin.Security.SmartCard
{
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SmartCardHandler { }
}

namespace Dranolin.Threading
{
	/// <summary>
	/// Within Dranolin.Threading this hides System.Threading.Mutex in the same way that Socket
	/// hides its namesake. hcu takes one together with a uint.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Mutex { }
	/// <summary>
	/// hcz takes one by pointer and returns nothing.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct MutexGlobal { }
	/// <summary>
	/// Hides System.Threading.Thread inside Dranolin.Threading. glv and hdd take one; htf returns
	/// Thread** from a std.ThreadListBase, and ioh takes three Thread** with a
	/// std.ThreadPtrAllocator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Thread { }
}

namespace Dranolin.Time
{
	/// <summary>
	/// inr takes one, and ior takes two. hxh and hxi pair it with std.SchedulerEntryConstIterator:
	/// hxh receives a SchedulerEntry pointer, and hxi returns one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntry { }
	/// <summary>
	/// Named like its namespace, so outside Dranolin.Time it is written Dranolin.Time.Time; inside
	/// Dranolin the bare word Time finds the namespace.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct Time { }
	/// <summary>
	/// The nested type is written TimerSecEventDriven._TimerSecEventDriven from outside. The outer
	/// struct has no fields of its own, so holding a nested struct gives it no size.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct TimerSecEventDriven
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _TimerSecEventDriven { }
	}
}

namespace Dranolin.Win32
{
	/// <summary>
	/// Module1.djy holds a pointer of this type. gve and gvg take it first, and gvc takes it
	/// second, after a CServiceController.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceBase { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceControlManager { }
	/// <summary>
	/// Passed only as gvc's first argument, followed by a CServiceBase and a LogDispatcher.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct CServiceController { }
}

namespace std
{
	/// <summary>
	/// In C# std is an ordinary namespace at global scope, so global code such as Module1 names
	/// these types std.Name. This type is the third argument of gix, hxh, hxk and hya, each of
	/// which takes an iterator, an element pointer and one of these.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Container_base_aux { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Different_checked_iterator_base_type_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Nonscalar_ptr_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Range_checked_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Scalar_ptr_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Unchanged_checked_iterator_base_type_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct _Undefined_move_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct random_access_iterator_tag { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct BufferList { }
	/// <summary>
	/// htc and iow each take one and return a Dranolin.ByteBuffer pointer. htd takes two of them
	/// and returns a one-byte bool.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct BufferListBase { }
	/// <summary>
	/// hhy takes one. hwa takes one and a Dranolin.cwstring and returns a hv._Node pointer. hwe
	/// takes a DmContainer.const_iterator, a hv._Node and one of these.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DmContainer
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		/// <summary>
		/// Taken by hwe, hwf and hwh. hwf returns a std.fq pointer, and that is the type ToCwString
		/// accepts.
		/// </summary>
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IpcList { }
	/// <summary>
	/// hts returns IpcRpc** from one, and htt takes two and returns a one-byte bool.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct IpcListBase { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct OrderedVector { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ThreadList { }
	/// <summary>
	/// hte takes one, htf returns Thread** from one, and htg takes two and returns a one-byte bool.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ThreadListBase { }
	/// <summary>
	/// hsq takes one. hsr and iov return a DynToken pointer from one, and hss takes two and returns
	/// a one-byte bool.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct VectorBase { }
	/// <summary>
	/// hrd returns Log** from one, hre compares two and gives a one-byte bool, hxk takes one with a
	/// Log** and a _Container_base_aux, and hxl takes one alone.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogPtrConstIterator { }
	/// <summary>
	/// Has no fields. In this file it appears as hvs's third argument and as the enclosing type of
	/// ek.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ej
	{
		/// <summary>
		/// Taken by hoo, which returns DynamicDataAttribute**, by hop, which takes two and returns
		/// a one-byte bool, by hvs and by hvt.
		/// </summary>
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct ek { }
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct el { }
	}
	/// <summary>
	/// gix takes one with DynamicDataObject** and a _Container_base_aux. hol returns
	/// DynamicDataObject** from one, hom takes two and returns a one-byte bool, and hvq takes one
	/// alone.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DataObjectPtrConstIterator { }
	/// <summary>
	/// hur and hus take one and return gr._Node* and gr._Node** respectively. huq takes one with a
	/// std.qi and a uint pointer, and hxm takes it third.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct en
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		/// <summary>
		/// Taken by hxm, hxn, NormalizeEnConstIterator and NormalizeEnIterator. Both Normalize
		/// methods declare this const_iterator type, whatever their names say.
		/// </summary>
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct eo { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ep { }
	/// <summary>
	/// gls takes one, inc takes two, iox returns one from a std.ng, and ioj takes three with a
	/// std.ErAllocator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct er { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct DataObjectPtrIterator { }
	/// <summary>
	/// hvv and hwf return pointers to it, and ToCwString takes one and returns a Dranolin.cwstring
	/// pointer.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct fp { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct fq { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct gh { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct gp { }
	/// <summary>
	/// The nested _Node is what hur returns, what hus returns the address of, what hum takes to
	/// give a std.ny pointer, and what hxm takes second.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct gr
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
	}
	/// <summary>
	/// The nested _Node is taken by DestroySgNode, whose name differs from this type's name, and by
	/// hvs as its second argument.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct gs
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogPtrIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ht { }
	/// <summary>
	/// The nested _Node is taken by DestroyHvNode, hor, hov, hvv and hwe, and hwa returns one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct hv
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct hw { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ih { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ik { }
	/// <summary>
	/// Taken by hgt and hgv in pairs and by hgu, hhb, hgy, hnj and hvc singly. hgy returns a ulong,
	/// hnj a qe._Node**, and hvc a qe._Node*. hyd takes it third.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct mk
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct iterator { }
		/// <summary>
		/// Taken by hsb, which compares two and gives a one-byte bool, and by hyd, hye and
		/// NormalizeConstIterator; hye returns a std.nt pointer.
		/// </summary>
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct const_iterator { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ng { }
	/// <summary>
	/// hrv returns a LogMessage pointer from one, hrw takes two and returns a one-byte bool, hya
	/// takes one with a LogMessage and a _Container_base_aux, and hyb takes one alone.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogMessageConstIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct nk { }
	/// <summary>
	/// hrb compares two and returns a one-byte bool, hxh takes one with a SchedulerEntry and a
	/// _Container_base_aux, hxi returns a SchedulerEntry pointer, and hxj takes one alone.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntryConstIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct np { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct nq { }
	/// <summary>
	/// Returned as a pointer by hva from a qe._Node and by hye from an mk.const_iterator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct nt { }
	/// <summary>
	/// Returned as a pointer by hum from a gr._Node and by hxn from an en.const_iterator.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ny { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct SchedulerEntryIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct LogMessageIterator { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct oh { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct oi { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ot { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ou { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct oy { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct pc { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ph { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct pl { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct pp { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct pt { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct px { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qb { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qc { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qd { }
	/// <summary>
	/// The nested _Node is taken by DestroyQeNode, hmw, hna, hva and hyd, and is returned by hvc;
	/// hnj returns the address of a slot holding one.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qe
	{
		[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
		internal struct _Node { }
	}
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qf { }
	/// <summary>
	/// Each of qg, qh, qj, ql, qm, qn, qo, qq, qr, qs, qt and qv is taken by exactly one extern,
	/// which returns nothing: hma, hmf, hnt, hpi, hpx, hqd, hqm, hqx, hrr, hsn, hsz and htq
	/// respectively.
	/// </summary>
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qg { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qh { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qi { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qj { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qk { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct ql { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qm { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qn { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qo { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qq { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qr { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qs { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qt { }
	[NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
	internal struct qv { }
}

internal partial class Module1
{
	/// <summary>
	/// The native half was linked into this assembly's own image, which holds no native code here.
	/// </summary>
	internal const string NativeLibrary = "IInterOp.dll";

	/// <summary>
	/// The service the Win32 service callbacks route to (a native global).
	/// </summary>
	internal static unsafe Dranolin.Win32.CServiceBase* djy;

	/// <summary>
	/// Milliseconds since the system started, as a 64-bit count that does not wrap the way the
	/// 32-bit GetTickCount does. Elapsed time is the ulong difference of two readings, for example
	/// 5000 minus 2000 gives 3000 ms. The step size follows the system timer, not single
	/// milliseconds.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern ulong GetTickCount64();
	/// <summary>
	/// GetLocalTime gives the local date and time. The pointer passes through unchanged with no
	/// marshalling, so if it names managed memory, that memory must be pinned with fixed for the
	/// whole call.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void GetLocalTime(_SYSTEMTIME* lpSystemTime);
	/// <summary>
	/// Suspends the calling thread for at least dwMilliseconds, rounded to the system timer, which
	/// timeBeginPeriod can make finer. Sleep(0) gives up the rest of the time slice to other ready
	/// threads.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern void Sleep(uint dwMilliseconds);
	/// <summary>
	/// Blocks until the calling thread owns the section. The same thread may enter again without
	/// blocking, but every Enter needs its own matching Leave.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// Only the owning thread may call this, and it must call it as many times as it entered before
	/// another thread can take the section.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// No thread may own or wait on the section when it is deleted, and it must not be used again
	/// afterwards.
	/// </summary>
	[DllImport("kernel32.dll")] internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
	/// <summary>
	/// Raises the system-wide timer resolution to uPeriod milliseconds and returns 0 on success.
	/// Every successful call must later be matched by timeEndPeriod with the same value.
	/// </summary>
	[DllImport("winmm.dll")] internal static extern uint timeBeginPeriod(uint uPeriod);
	/// <summary>
	/// Undoes one timeBeginPeriod and must get the same uPeriod that call used; otherwise the
	/// resolution request stays in force.
	/// </summary>
	[DllImport("winmm.dll")] internal static extern uint timeEndPeriod(uint uPeriod);
	/// <summary>
	/// Closes a handle to the service control manager or to a service, not the service itself. It
	/// returns nonzero on success. The handle is carried as long, which is eight bytes, the width
	/// of a handle in a 64-bit process.
	/// </summary>
	[DllImport("advapi32.dll")] internal static extern int CloseServiceHandle(long hSCObject);
	/// <summary>
	/// The SOCKET handle is pointer-sized, so ulong here. The call returns 0 on success and
	/// SOCKET_ERROR otherwise, and the error code must then be read with WSAGetLastError.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern int closesocket(ulong s);
	/// <summary>
	/// Returns the calling thread's last Winsock error, so it must be read on the same thread right
	/// after the call that failed, before any other socket call changes it.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern int WSAGetLastError();
	/// <summary>
	/// Windows declares cmd as long, which is 32 bits on Windows, matching int here. For FIONBIO a
	/// nonzero value at argp makes the socket non-blocking, and for FIONREAD the call writes the
	/// number of readable bytes to argp.
	/// </summary>
	[DllImport("ws2_32.dll")] internal static extern unsafe int ioctlsocket(ulong s, int cmd, uint* argp);

	/// <summary>
	/// Writes count bytes, each equal to c converted to an unsigned char, and returns dest; for
	/// example c = 0x1FF fills with 0xFF. count is size_t, 64 bits here. On 64-bit Windows there is
	/// one calling convention, so the Cdecl settings here and below take effect only on 32-bit x86.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* memset(void* dest, int c, ulong count);
	/// <summary>
	/// Copies count bytes and returns dest. If the two regions overlap, the C standard leaves the
	/// result undefined.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* memcpy(void* dest, void* src, ulong count);
	/// <summary>
	/// EntryPoint is set because the exported symbol is a C++ decorated name that a C# identifier
	/// cannot spell. Deleting a null pointer does nothing, and the pointer must come from the same
	/// runtime's allocator.
	/// </summary>
	[DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPEAX@Z")] internal static extern unsafe void delete(void* p);

	/// <summary>
	/// Returns the method table for a memory BIO. The library owns it, and it serves as the
	/// argument to BIO_new.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe bio_method_st* BIO_s_mem();
	/// <summary>
	/// Returns a new BIO, or null if allocation fails, so the result must be checked before
	/// BIO_read or ASN1_TIME_print uses it.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe bio_st* BIO_new(bio_method_st* type);
	/// <summary>
	/// Reads at most len bytes and returns the count read, or zero or less when nothing was read.
	/// The bytes are not NUL-terminated: if 24 bytes are waiting and len is 64, it returns 24, and
	/// the caller adds the terminator at offset 24.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int BIO_read(bio_st* b, void* data, int len);
	/// <summary>
	/// Frees the BIO, and for a memory BIO its buffer too. It returns 1 on success and 0 on
	/// failure, and the pointer must not be used afterwards.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int BIO_free(bio_st* a);
	/// <summary>
	/// Writes a readable form of the time into the BIO and returns 1 on success or 0 on failure.
	/// The text is then read back with BIO_read.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int ASN1_TIME_print(bio_st* fp, asn1_string_st* a);
	/// <summary>
	/// Builds and checks the certificate chain held in ctx. It returns 1 when the chain verifies
	/// and 0 or less otherwise, and on failure the reason stays in ctx.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe int X509_verify_cert(x509_store_ctx_st* ctx);
	/// <summary>
	/// Hashes n bytes at d and writes the 20-byte digest to md, returning md. When md is null, the
	/// library writes to a static buffer that the next such call overwrites.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe byte* SHA1(byte* d, ulong n, byte* md);
	/// <summary>
	/// Frees the error text loaded by SSL_load_error_strings, so it belongs after the last call
	/// that may report an OpenSSL error.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void ERR_free_strings();
	/// <summary>
	/// Frees one thread's OpenSSL error queue; a pid of 0 selects the calling thread. Each thread
	/// that used OpenSSL needs this before it ends.
	/// </summary>
	[DllImport("libeay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void ERR_remove_state(uint pid);
	/// <summary>
	/// Registers the ciphers and digests libssl uses and always returns 1. It must run before any
	/// other SSL call.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern int SSL_library_init();
	/// <summary>
	/// Loads readable text for libcrypto and libssl error codes, and is paired with
	/// ERR_free_strings at shutdown.
	/// </summary>
	[DllImport("ssleay32.dll", CallingConvention = CallingConvention.Cdecl)] internal static extern void SSL_load_error_strings();

	/// <summary>
	/// Every import from here on names NativeLibrary, IInterOp.dll. None sets EntryPoint, so the C#
	/// method name is the symbol looked up, and renaming a method changes what it binds to. Binding
	/// happens on the first call of each method.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ByteListAssign(std.ByteBufferAllocator* param1, std.ByteBufferAllocator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyHvNode(std.hv._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroyQeNode(std.qe._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void DestroySgNode(std.gs._Node* param1);
	/// <summary>
	/// Like ByteListAssign, ghp, ghu, ghv, gie, gir, gis, goe, inc, ine, ing, ini, ior, ipu and
	/// JjAssign, this takes two pointers of one type and returns nothing, so the caller gets no
	/// status back.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gdm(std.NativeRecordBc* param1, std.NativeRecordBc* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint ger(Dranolin.ByteBuffer* param1);
	/// <summary>
	/// A byte pointer returned from native code needs no pinning, but the managed side cannot tell
	/// how long the memory behind it stays valid.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe byte* ges(Dranolin.ByteBuffer* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ggs(std.CwStringList* param1, std.CwStringList* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ggt(std.CwStringList* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ghp(std.NativeRecordFs* param1, std.NativeRecordFs* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ghu(std.NativeRecordFy* param1, std.NativeRecordFy* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ghv(std.NativeRecordGc* param1, std.NativeRecordGc* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gie(std.DataObjectPtrAllocator* param1, std.DataObjectPtrAllocator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gir(std.NativeRecordGy* param1, std.NativeRecordGy* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gis(std.NativeRecordHi* param1, std.NativeRecordHi* param2);
	/// <summary>
	/// Same shape as hxh, hxk and hya: an iterator pointer, an element or element-slot pointer, and
	/// a _Container_base_aux pointer, with no return value.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gix(std.DataObjectPtrConstIterator* param1, Dranolin.Data.DynamicDataObject** param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gls(std.er* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void glv(Dranolin.Threading.Thread* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gma(Dranolin.Log.LogMessage* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gmc(Dranolin.Log.Log* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void goe(Dranolin.cwstring* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gof(Dranolin.cwstring* param1);
	/// <summary>
	/// The return value is a C++ bool, one byte wide. Without U1, default bool marshalling would
	/// read a four-byte Win32 BOOL and pick up the three bytes that follow.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool gok(Dranolin.cwstring* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gpr(Dranolin.cwstring* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gqc(Dranolin.ByteBuffer* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe byte* gqe(Dranolin.ByteBuffer* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gqi(Dranolin.ByteBuffer* param1, byte* param2, uint param3);
	/// <summary>
	/// Takes no arguments and returns a 64-bit signed value.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe long grt();
	/// <summary>
	/// All four gtz overloads bind the same export, gtz, because none sets EntryPoint. The C#
	/// overload chosen at the call site decides which arguments are pushed; the native side
	/// receives exactly those.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gtz(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, Dranolin.cwstring* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gtz(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, Dranolin.cwstring* param3, Dranolin.cwstring* param4, byte param5);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gtz(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, uint* param3, uint param4, byte param5);
	/// <summary>
	/// sbyte* is a pointer to 8-bit chars passed without conversion. A managed string must first be
	/// encoded into a buffer that stays valid, and pinned if managed, for the call.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gtz(Dranolin.Data.DynamicDataObject* param1, Dranolin.cwstring* param2, std.CwStringList* param3, std.CwStringList* param4, byte param5, sbyte* param6);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gun(Dranolin.Data.DynamicDataAttribute* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void guo(Dranolin.Data.DynamicDataObject* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gvc(Dranolin.Win32.CServiceController* param1, Dranolin.Win32.CServiceBase* param2, Dranolin.Log.LogDispatcher* param3);
	/// <summary>
	/// Takes a uint and a pointer to an array of sbyte pointers. The array and every string it
	/// points to must stay valid for the whole call.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gve(Dranolin.Win32.CServiceBase* param1, uint param2, sbyte** param3);
	/// <summary>
	/// The two void* arguments are passed untyped, so the compiler cannot check what they point to.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint gvg(Dranolin.Win32.CServiceBase* param1, uint param2, uint param3, void* param4, void* param5);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gvp(Dranolin.DynToken.DynToken* param1);
	/// <summary>
	/// DynElementID is passed by value here, beside an int, and a uint comes back.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint gwe(Dranolin.DynToken.DynToken* param1, Dranolin.DynToken.DynElementID param2, int param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void gwx(Dranolin.Prod.SOG.SyncClientResponseDomain* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void haj(Dranolin.Net.SocketNamedPipe* param1);
	/// <summary>
	/// The first argument is a ulong, the same type closesocket and ioctlsocket take for a socket.
	/// It is followed by a ByteBuffer pointer, an 8-bit char pointer, a ushort and a byte pointer.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hbo(ulong param1, Dranolin.ByteBuffer* param2, sbyte* param3, ushort param4, byte* param5);
	/// <summary>
	/// hcq and hcr take no arguments and return nothing, so no caller state passes through them.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hcq();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hcr();
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hcu(Dranolin.Threading.Mutex* param1, uint param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hcz(Dranolin.Threading.MutexGlobal* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hdd(Dranolin.Threading.Thread* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hdn(Dranolin.IPC.SharedMemoryManager* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hfm(Dranolin.IPC.IPCClientDirect* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hgt(std.mk* param1, std.mk* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hgu(std.mk* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hgv(std.mk* param1, std.mk* param2);
	/// <summary>
	/// Returns a 64-bit unsigned value taken from an mk.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe ulong hgy(std.mk* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hhb(std.mk* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hhy(std.DmContainer* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hjc(std.np* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hma(std.qg* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hmf(std.qh* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe sbyte* hmw(std.qe._Node* param1);
	/// <summary>
	/// Returns the address of a slot holding a qe._Node pointer, so writing through it changes what
	/// native storage points to.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.qe._Node** hna(std.qe._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.qe._Node** hnj(std.mk* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hnt(std.qj* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hod(std.ht* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataObject** hol(std.DataObjectPtrConstIterator* param1);
	/// <summary>
	/// hom, hop, hrb, hre, hrw, hsb, hss, htd, htg and htt all take two pointers of one type and
	/// return a one-byte bool marshalled with U1.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hom(std.DataObjectPtrConstIterator* param1, std.DataObjectPtrConstIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataAttribute** hoo(std.ej.ek* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hop(std.ej.ek* param1, std.ej.ek* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe sbyte* hor(std.hv._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.hv._Node** hov(std.hv._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hpi(std.ql* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hpx(std.qm* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hqd(std.qn* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hqm(std.qo* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hqx(std.qq* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hrb(std.SchedulerEntryConstIterator* param1, std.SchedulerEntryConstIterator* param2);
	/// <summary>
	/// Returns Log**; one dereference gives the Log pointer held in the slot the iterator refers
	/// to.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.Log** hrd(std.LogPtrConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hre(std.LogPtrConstIterator* param1, std.LogPtrConstIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hrr(std.qr* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.LogMessage* hrv(std.LogMessageConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hrw(std.LogMessageConstIterator* param1, std.LogMessageConstIterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hsb(std.mk.const_iterator* param1, std.mk.const_iterator* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hsn(std.qs* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hsq(std.VectorBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.DynToken.DynToken* hsr(std.VectorBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool hss(std.VectorBase* param1, std.VectorBase* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hsz(std.qt* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.ByteBuffer* htc(std.BufferListBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool htd(std.BufferListBase* param1, std.BufferListBase* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hte(std.ThreadListBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Threading.Thread** htf(std.ThreadListBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool htg(std.ThreadListBase* param1, std.ThreadListBase* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void htq(std.qv* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.IPC.IpcRpc** hts(std.IpcListBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool htt(std.IpcListBase* param1, std.IpcListBase* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.ny* hum(std.gr._Node* param1);
	/// <summary>
	/// The uint pointer is passed as is, and the declaration does not say whether the native side
	/// reads or writes it.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void huq(std.en* param1, std.qi* param2, uint* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.gr._Node* hur(std.en* param1, uint* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.gr._Node** hus(std.en* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.nt* hva(std.qe._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.qe._Node* hvc(std.mk* param1, uint* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hvq(std.DataObjectPtrConstIterator* param1);
	/// <summary>
	/// hvs, hwe, hxm and hyd share a shape: a pointer to an iterator, a node pointer, and the
	/// container the node belongs to.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hvs(std.ej.ek* param1, std.gs._Node* param2, std.ej* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hvt(std.ej.ek* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.fq* hvv(std.hv._Node* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.hv._Node* hwa(std.DmContainer* param1, Dranolin.cwstring* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hwe(std.DmContainer.const_iterator* param1, std.hv._Node* param2, std.DmContainer* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.fq* hwf(std.DmContainer.const_iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hwh(std.DmContainer.const_iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hxh(std.SchedulerEntryConstIterator* param1, Dranolin.Time.SchedulerEntry* param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Time.SchedulerEntry* hxi(std.SchedulerEntryConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hxj(std.SchedulerEntryConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hxk(std.LogPtrConstIterator* param1, Dranolin.Log.Log** param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hxl(std.LogPtrConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hxm(std.en.const_iterator* param1, std.gr._Node* param2, std.en* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.ny* hxn(std.en.const_iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hya(std.LogMessageConstIterator* param1, Dranolin.Log.LogMessage* param2, std._Container_base_aux* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hyb(std.LogMessageConstIterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void hyd(std.mk.const_iterator* param1, std.qe._Node* param2, std.mk* param3);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.nt* hye(std.mk.const_iterator* param1);
	/// <summary>
	/// iig, iis, ioh, ioi, ioj, iol, ioo and ioq share one shape: three pointers of a single
	/// element type plus an allocator pointer, returning an element pointer.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Data.DynamicDataObject** iig(Dranolin.Data.DynamicDataObject** param1, Dranolin.Data.DynamicDataObject** param2, Dranolin.Data.DynamicDataObject** param3, std.DataObjectPtrAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.DynToken.DynToken* iis(Dranolin.DynToken.DynToken* param1, Dranolin.DynToken.DynToken* param2, Dranolin.DynToken.DynToken* param3, std.DynTokenAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void inc(std.er* param1, std.er* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ine(Dranolin.Log.LogMessage* param1, Dranolin.Log.LogMessage* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ing(Dranolin.DynToken.DynToken* param1, Dranolin.DynToken.DynToken* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ini(Dranolin.ByteBuffer* param1, Dranolin.ByteBuffer* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void inr(Dranolin.Time.SchedulerEntry* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Threading.Thread** ioh(Dranolin.Threading.Thread** param1, Dranolin.Threading.Thread** param2, Dranolin.Threading.Thread** param3, std.ThreadPtrAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.IPC.IpcRpc** ioi(Dranolin.IPC.IpcRpc** param1, Dranolin.IPC.IpcRpc** param2, Dranolin.IPC.IpcRpc** param3, std.IpcRpcPtrAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.er* ioj(std.er* param1, std.er* param2, std.er* param3, std.ErAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.Log.LogMessage* iol(Dranolin.Log.LogMessage* param1, Dranolin.Log.LogMessage* param2, Dranolin.Log.LogMessage* param3, std.LogMessageAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.ByteBuffer* ioo(Dranolin.ByteBuffer* param1, Dranolin.ByteBuffer* param2, Dranolin.ByteBuffer* param3, std.ByteBufferAllocator* param4);
	/// <summary>
	/// Same shape as iig, with plain uint as the element type and std.UIntAllocator as the
	/// allocator.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint* ioq(uint* param1, uint* param2, uint* param3, std.UIntAllocator* param4);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ior(Dranolin.Time.SchedulerEntry* param1, Dranolin.Time.SchedulerEntry* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.DynToken.DynToken* iov(std.VectorBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.ByteBuffer* iow(std.BufferListBase* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe std.er* iox(std.ng* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe uint* ioy(std.nk* param1);
	/// <summary>
	/// Takes an untyped pointer and returns nothing.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ipp(void* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void ipu(std.NativeRecordHx* param1, std.NativeRecordHx* param2);
	/// <summary>
	/// Takes a uint and returns an untyped pointer into native memory.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void* ipz(uint param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void JjAssign(std.NativeRecordJj* param1, std.NativeRecordJj* param2);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void NormalizeConstIterator(std.mk.const_iterator* param1);
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void NormalizeEnConstIterator(std.en.const_iterator* param1);
	/// <summary>
	/// Declared with std.en.const_iterator, the same parameter type as NormalizeEnConstIterator,
	/// despite the name.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void NormalizeEnIterator(std.en.const_iterator* param1);
	/// <summary>
	/// Takes two std.DynTokenAllocator pointers and returns nothing; the same allocator type
	/// appears as iis's fourth argument.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe void PriorityQueueAssign(std.DynTokenAllocator* param1, std.DynTokenAllocator* param2);
	/// <summary>
	/// Takes a std.fq pointer, as returned by hvv or hwf, and returns a Dranolin.cwstring pointer.
	/// </summary>
	[DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)] internal static extern unsafe Dranolin.cwstring* ToCwString(std.fq* param1);
}
