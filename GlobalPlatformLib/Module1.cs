/*
 * Supports a module that mixes managed and native code. It tracks DLL-load reason and native
 * startup state, takes a module reference on load, and gives it back on app-domain unload or
 * failed initialization. It also keeps a reference-counted lock object and at-exit pointer lists.
 * Most remaining members are thin helpers that read and write fixed byte offsets inside native
 * structures: strings, byte buffers, tick-count and second-based TTL timers, SSL socket fields,
 * smart-card reader presence, facet registration, timer threads and log dispatch. Load and unload
 * share moduleReferenceCount, and uninitialization runs only when a decrement brings it to zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using Dranolin;
using Dranolin.Data;
using Dranolin.Log;
using Dranolin.Net;
using Dranolin.Security.SmartCard;
using Dranolin.Time;
using CrtImplementationDetails;
using std;

internal partial class Module1
{
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDllMainReasonSet()
	{
		// uint.MaxValue is the "not set" marker for the DLL-load reason; any other value counts as
		// recorded.
		return Module1.__native_dllmain_reason != uint.MaxValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttach()
	{
		// Reason 1 is the Windows process-attach code.
		return Module1.__native_dllmain_reason == 1U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetach()
	{
		// Reason 0 is the Windows process-detach code.
		return Module1.__native_dllmain_reason == 0U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsVcclritReasonSet()
	{
		return Module1.__native_vcclrit_reason != uint.MaxValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldDeferStartup()
	{
		// Defers startup when no DLL-load reason is recorded, when the vcclrit reason has been
		// set, or when the recorded reason is neither attach (1) nor detach (0). For example,
		// reason 2 with no vcclrit reason defers, and reason 1 with no vcclrit reason does not.
		return Module1.__native_dllmain_reason == uint.MaxValue || Module1.__native_vcclrit_reason != uint.MaxValue || (Module1.__native_dllmain_reason != 1U && Module1.__native_dllmain_reason != 0U);
	}

	internal unsafe static int NoOpCallback(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsStartupPending()
	{
		// Startup is pending if per-process initializers exist but have not run. It is also
		// pending if native initializers exist, have not run, and native startup is still in its
		// uninitialized state.
		return (Module1.HasPerProcessInitializers() && !Module1.perProcessInitialized) || (Module1.HasNativeInitializers() && !Module1.nativeInitialized && Module1.__native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitialized()
	{
		return Module1.initialized;
	}

	internal static void ResetExitRequested()
	{
		Module1.exitRequested = 0;
	}

	internal static void ResetExitFlag()
	{
		Module1.exitFlag = 0;
	}

	internal static void ClearDomainFlag()
	{
		Module1.domainFlag = false;
	}

	internal static void ResetProgressStateA()
	{
		Module1.progressStateA = Progress.State.NotStarted;
	}

	internal static void ResetProgressStateB()
	{
		Module1.progressStateB = Progress.State.NotStarted;
	}

	internal static void ResetProgressStateC()
	{
		Module1.progressStateC = Progress.State.NotStarted;
	}

	internal static void ResetProgressStateD()
	{
		Module1.progressStateD = Progress.State.NotStarted;
	}

	internal unsafe static void ReportDefaultAppDomainFailure(LanguageSupport* self)
	{
		// The message is stored in the handle first, so that ThrowInitializationFailure and any
		// handler reading the handle report this specific stage.
		Module1.SetGCHandleTarget((GCRoot*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		Module1.ThrowInitializationFailure();
	}

	[DebuggerStepThrough]
	internal unsafe static void ReportUnloadRegistrationFailure(LanguageSupport* self)
	{
		// Records the stage message before registering OnAppDomainUnload, so a failure during
		// registration is reported with this text.
		Module1.SetGCHandleTarget((GCRoot*)self, "The C++ module failed to load during registration for the unload events.\n");
		Module1.RegisterDomainUnload(new EventHandler(Module1.OnAppDomainUnload));
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	internal unsafe static int OnProcessExit(void* cookie)
	{
		// Runs the exit callback before clearing the flags, then tears down the native runtime
		// only if it was started. This lets a later startup see the uninitialized state and run
		// again.
		_exit_callback();
		Module1.perProcessInitialized = false;
		if (Module1.nativeStarted)
		{
			_cexit();
			Module1.__native_startup_state = __enative_startup_state.__uninitialized;
			Module1.nativeStarted = false;
		}
		Module1.nativeInitialized = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnAppDomainUnload(object source, EventArgs arguments)
	{
		int num = 0;
		// Acts only when an exit has been requested, and only for the first caller.
		// Interlocked.Exchange returns the old flag, so a second unload event sees 1 and does
		// nothing.
		if (Module1.exitRequested != num && Interlocked.Exchange(ref Module1.exitFlag, 1) == num)
		{
			int num2 = 0;
			// The decrement is taken before the exit callback runs, but uninitialization waits
			// until after the callback. Only the caller that brings the count to zero
			// uninitializes.
			bool lastReference = Interlocked.Decrement(ref Module1.moduleReferenceCount) == num2;
			Module1.RunAppExitCallback();
			if (lastReference)
			{
				Module1.RunUninitialization();
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void CleanupAfterFailure(LanguageSupport* self, System.Exception innerException)
	{
		// Undoes the reference taken by InitializeModule after a load failure. Any exception
		// thrown while cleaning up is wrapped together with the original load exception, so
		// neither is lost.
		try
		{
			int num = 0;
			bool lastReference = Interlocked.Decrement(ref Module1.moduleReferenceCount) == num;
			Module1.RunAppExitCallback();
			if (lastReference)
			{
				Module1.RunUninitialization();
			}
		}
		catch (System.Exception serviceException)
		{
			Module1.ThrowModuleUnloadException(innerException, serviceException);
		}
		catch
		{
			Module1.ThrowModuleUnloadException(innerException, null);
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void InitializeModule(LanguageSupport* self)
	{
		bool referenceTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Stores the generic load message before anything can fail. The catch blocks read it
			// back with GetGCHandleTarget to build the load exception, and later stages can
			// overwrite it with a more specific message.
			Module1.SetGCHandleTarget((GCRoot*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and the flag sit in a finally inside a constrained region so that
				// a thread abort cannot land between them; the catch blocks rely on referenceTaken to decide
				// whether the count must be undone.
				Interlocked.Increment(ref Module1.moduleReferenceCount);
				referenceTaken = true;
			}
			Module1.RunInitialization(self);
		}
		catch (System.Exception serviceException)
		{
			// The reference is undone only if the increment actually happened. Without this guard,
			// a failure before the increment would drop the count below its true value.
			if (referenceTaken)
			{
				Module1.CleanupAfterFailure(self, serviceException);
			}
			Module1.ThrowModuleLoadException(Module1.GetGCHandleTarget((GCRoot*)self), serviceException);
		}
		catch
		{
			if (referenceTaken)
			{
				Module1.CleanupAfterFailure(self, null);
			}
			Module1.ThrowModuleLoadException(Module1.GetGCHandleTarget((GCRoot*)self), null);
		}
	}

	internal unsafe static LanguageSupport* AllocateModuleHandle(LanguageSupport* self)
	{
		// The module's language-support structure begins with a GC handle slot, so the same
		// pointer is used as a GCRoot.
		Module1.AllocateGCHandle((GCRoot*)self);
		return self;
	}

	internal unsafe static void FreeModuleHandle(LanguageSupport* self)
	{
		Module1.FreeGCHandle((GCRoot*)self);
	}

	[DebuggerStepThrough]
	internal unsafe static GCRoot* AllocateGCHandle(GCRoot* self)
	{
		*(int*)self = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		return self;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeGCHandle(GCRoot* self)
	{
		GCHandle gchandle = (GCHandle)new IntPtr(*(int*)self);
		gchandle.Free();
		*(int*)self = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static GCRoot* SetGCHandleTarget(GCRoot* self, string t)
	{
		GCHandle gchandle = (GCHandle)new IntPtr(*(int*)self);
		gchandle.Target = t;
		return self;
	}

	internal unsafe static string GetGCHandleTarget(GCRoot* self)
	{
		GCHandle gchandle = (GCHandle)new IntPtr(*(int*)self);
		// The target is expected to be a string, since only SetGCHandleTarget with a string
		// assigns it here.
		return (string)gchandle.Target;
	}

	[DebuggerStepThrough]
	internal unsafe static ValueType GetStoredValue()
	{
		ValueType result;
		// A null lockHandle yields null, which HasLockObject treats as "no lock object yet".
		if (Module1.lockHandle == null)
		{
			result = null;
		}
		else
		{
			IntPtr value = (IntPtr)((void*)Module1.lockHandle);
			result = GCHandle.FromIntPtr(value);
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static void StoreValue(object value)
	{
		void* ptr = default(void*);
		// The handle slot is cleared before CreateLockHandle stores a new handle for the value.
		Module1.lockHandle = ptr;
		Module1.CreateLockHandle(value);
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		return Module1.GetLockObject() != null;
	}

	[DebuggerStepThrough]
	internal unsafe static void EnsureLockObject()
	{
		// The first caller creates the lock object and starts the count at 0. Every caller,
		// including the first, then adds one reference, so after three calls the count is 3.
		if (!Module1.HasLockObject())
		{
			object value = new object();
			void* ptr = default(void*);
			Module1.lockHandle = ptr;
			Module1.CreateLockHandle(value);
			Module1.lockReferenceCount = 0;
		}
		Module1.lockReferenceCount += 1;
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		Module1.lockReferenceCount += -1;
		// The lock object is destroyed when the last reference is released. An extra release would
		// take the count past zero without destroying anything.
		if (Module1.lockReferenceCount == 0)
		{
			Module1.DestroyLockObject();
		}
	}

	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		// Requires that the lock object exists; use TryEnterLock when it may not.
		Monitor.Enter(Module1.GetLockObject());
	}

	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(Module1.GetLockObject());
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		// Returns false without blocking when no lock object exists, so callers can tell whether
		// they hold the monitor.
		if (Module1.HasLockObject())
		{
			Monitor.Enter(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		// Exits only when a lock object exists; the result tells the caller whether Monitor.Exit
		// was called.
		if (Module1.HasLockObject())
		{
			Monitor.Exit(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureAndCheckLock()
	{
		// Adds a lock reference and reports whether a lock object now exists.
		Module1.EnsureLockObject();
		return Module1.HasLockObject();
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockReferenceAlt()
	{
		Module1.lockReferenceCount += -1;
		if (Module1.lockReferenceCount == 0)
		{
			Module1.DestroyLockObject();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		// Allocates a 128-byte table of encoded function pointers. The list size is set to 32
		// entries, and begin equals end, which marks the list as empty. Returns 1 only when the
		// lock object is available, otherwise 0 and nothing is allocated.
		if (Module1.EnsureAndCheckLock() == flag)
		{
			IntPtr value = Marshal.AllocHGlobal(128);
			Module1.onExitBegin = (delegate*<void>*)_encode_pointer(value.ToPointer());
			Module1.onExitEnd = Module1.onExitBegin;
			Module1.exitListSize = 32U;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		// Same setup as _initatexit_m for the app-domain list, but it returns 1 even when the lock
		// check fails.
		if (Module1.EnsureAndCheckLock() == flag)
		{
			IntPtr value = Marshal.AllocHGlobal(128);
			Module1.__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(value.ToPointer());
			Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			Module1.__exit_list_size_app_domain = 32U;
		}
		return 1;
	}

	[SpecialName]
	internal unsafe static _Container_base_aux* AssignContainerBase(_Container_base_aux* self, _Container_base_aux* _Parg)
	{
		return self;
	}

	internal unsafe static sbyte* GetLogicErrorMessage(logic_error* self)
	{
		// The message string sits 12 bytes into the exception object.
		return Module1.GetCString((AnsiString*)((uint)self + 12U));
	}

	internal unsafe static sbyte* GetRuntimeErrorMessage(runtime_error* self)
	{
		// Uses the same 12-byte offset as GetLogicErrorMessage.
		return Module1.GetCString((AnsiString*)((uint)self + 12U));
	}

	internal unsafe static void _AtModuleExit_m(delegate*<void> pf)
	{
		// A nonzero result from registration ends the process through abort().
		if (Module1._atexit_m_appdomain(pf) != 0)
		{
			abort();
		}
	}

	internal unsafe static _Fac_node* InitFacetNode(_Fac_node* self, _Fac_node* _Nextarg, locale.facet* _Facptrarg)
	{
		*(_Fac_node**)self = _Nextarg;
		*(locale.facet**)((uint)self + 4U) = _Facptrarg;
		return self;
	}

	internal unsafe static void _Fac_tidy_m()
	{
		bool locked = false;
		int num = 0;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Takes the facet lock inside a finally, so the locked flag and the lock stay in
				// step even if the thread is interrupted. The outer finally unlocks only when
				// locked is true.
				Module1.LockFacets(num);
				locked = true;
			}
			// Pops nodes from the head until the list is empty. Flag 1 tells DestroyFacetNode to
			// free each node's memory as well.
			while (Module1.facetListHead != null)
			{
				_Fac_node* fptr = Module1.facetListHead;
				Module1.facetListHead = *(_Fac_node**)Module1.facetListHead;
				Module1.DestroyFacetNode(fptr, 1U);
			}
		}
		finally
		{
			if (locked)
			{
				Module1.UnlockFacets(num);
			}
		}
	}

	internal unsafe static void* DestroyFacetNode(_Fac_node* self, uint __flags)
	{
		Module1.DisposeFacetNode(self);
		// Bit 1 of the flags chooses whether the node's own memory is freed after disposal.
		if ((__flags & 1U) != 0U)
		{
			Module1.delete((void*)self);
		}
		return self;
	}

	internal unsafe static void RegisterFacet(locale.facet* _Facptr)
	{
		// The first registration also schedules _Fac_tidy_m at module exit, so the list is torn
		// down once, however many facets are added.
		if (Module1.facetListHead == null)
		{
			Module1._AtModuleExit_m((delegate*<void>)(&Module1._Fac_tidy_m));
		}
		// Allocates an 8-byte node that is pushed onto the front of the list, linking to the
		// previous head.
		_Fac_node* ptr = (_Fac_node*)Module1.@new(8U);
		bool flag = false;
		_Fac_node* ptr2;
		try
		{
			if (ptr != null)
			{
				*(_Fac_node**)ptr = Module1.facetListHead;
				*(locale.facet**)((uint)ptr + 4U) = _Facptr;
				ptr2 = ptr;
				flag = true;
			}
			else
			{
				ptr2 = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete((void*)ptr);
			}
		}
		Module1.facetListHead = ptr2;
	}

	[SpecialName]
	internal unsafe static AssignableOperand* AssignAssignableOperand(AssignableOperand* self, AssignableOperand* _Right)
	{
		return self;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// Treats the pointer value as a metadata token. It resolves the token against this module,
		// and returns the method's native entry point.
		IntPtr functionPointer = Module1.GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	internal unsafe static void* PlacementNew(uint size, void* _Where)
	{
		// Returns the given address unchanged, with no allocation.
		return _Where;
	}

	internal unsafe static void delete(void* _Where, void* place)
	{
	}

	internal unsafe static _Aux_cont* SetAuxContainer(_Aux_cont* self, _Container_base_aux* _Pcont)
	{
		*(_Container_base_aux**)self = _Pcont;
		return self;
	}

	internal unsafe static _Container_base_aux* GetAuxContainer(_Aux_cont* self)
	{
		return *(_Container_base_aux**)self;
	}

	internal unsafe static _Container_base_aux* CopyContainerBase(_Container_base_aux* self)
	{
		return self;
	}

	internal unsafe static void ReleaseContainerBase(_Container_base_aux* self)
	{
	}

	internal unsafe static _Iterator_base_aux* InitIteratorBase(_Iterator_base_aux* self)
	{
		*(int*)self = 0;
		return self;
	}

	internal unsafe static void BindIteratorToContainer(_Iterator_base_aux* self, _Container_base_aux* _Pcont)
	{
		*(int*)self = *(int*)_Pcont;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(_Iterator_base_aux* self, _Iterator_base_aux* _Other)
	{
		return *(int*)self == *(int*)_Other;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorIsValid(_Iterator_base_aux* self)
	{
		return *(int*)self != 0;
	}

	internal unsafe static uint GetStringLength(cwstring* self)
	{
		// The length in characters sits 4 bytes into the string.
		return (uint)(*(int*)((uint)self + 4U));
	}

	internal unsafe static byte IsStringEmpty(cwstring* self)
	{
		return (byte)((*(int*)((uint)self + 4U) == 0) ? 1 : 0);
	}

	internal unsafe static long GetUnixTime(long* _Time)
	{
		// _time64 returns seconds since 1970 and also writes them through _Time when it is not
		// null.
		return _time64(_Time);
	}

	internal unsafe static void ResetTime(Time* self)
	{
	}

	internal unsafe static void StartTtlTimer(TTLTimer* self, uint ttl, byte rearm)
	{
		// Layout: tick count at offset 0, start at 8, deadline at 12, rearm flag at 16. The start
		// is read right after the tick count is captured, so it is close to 0. For ttl 500, start
		// is 0 and deadline is 500.
		Module1.StoreTickCount((Time*)self);
		*(int*)((uint)self + 8U) = (int)Module1.GetElapsedTicks((Time*)self);
		*(int*)((uint)self + 12U) = *(int*)((uint)self + 8U) + (int)ttl;
		*((byte*)((uint)self + 16U)) = rearm;
	}

	internal unsafe static byte CheckTtlTimer(TTLTimer* self)
	{
		// Expired once elapsed milliseconds reach the deadline. When rearm is set, the timer
		// restarts with ttl = deadline − start. For example, deadline 500 and start 0 restart it
		// with 500 again.
		byte result = (byte)(((uint)(*(int*)((uint)self + 12U)) <= Module1.GetElapsedTicks((Time*)self)) ? 1 : 0);
		if (result != 0 && *((byte*)((uint)self + 16U)) != 0)
		{
			Module1.StartTtlTimer(self, (uint)(*(int*)((uint)self + 12U) - *(int*)((uint)self + 8U)), *((byte*)((uint)self + 16U)));
		}
		return result;
	}

	internal unsafe static uint GetTtlRemaining(TTLTimer* self)
	{
		uint elapsed = Module1.GetElapsedTicks((Time*)self);
		// Clamped at 0 once expired. With deadline 500 and elapsed 320, it returns 180.
		return ((uint)(*(int*)((uint)self + 12U)) >= elapsed) ? ((uint)(*(int*)((uint)self + 12U) - (int)elapsed)) : 0U;
	}

	internal unsafe static TTLTimerSec* InitTtlTimerSec(TTLTimerSec* self)
	{
		*(int*)((uint)self + 8U) = (int)Module1.GetUnixTime((long*)self);
		*(int*)((uint)self + 12U) = 0;
		return self;
	}

	internal unsafe static TTLTimerSec* InitTtlTimerSecWithTtl(TTLTimerSec* self, uint ttl)
	{
		*(int*)((uint)self + 8U) = (int)Module1.GetUnixTime((long*)self);
		*(int*)((uint)self + 12U) = *(int*)((uint)self + 8U) + (int)ttl;
		return self;
	}

	internal unsafe static void StartTtlTimerSec(TTLTimerSec* self, uint ttl)
	{
		*(int*)((uint)self + 8U) = (int)Module1.GetUnixTime((long*)self);
		*(int*)((uint)self + 12U) = *(int*)((uint)self + 8U) + (int)ttl;
	}

	internal unsafe static byte IsTtlTimerSecExpired(TTLTimerSec* self)
	{
		// Compares as unsigned 32-bit values, with both sides truncated from the 64-bit time.
		return (byte)(((uint)(*(int*)((uint)self + 12U)) <= (uint)(int)Module1.GetUnixTime((long*)self)) ? 1 : 0);
	}

	internal unsafe static uint GetBufferLength(ByteBuffer* self)
	{
		// Byte buffer layout: data pointer at offset 0, length at offset 4.
		return (uint)(*(int*)((uint)self + 4U));
	}

	internal unsafe static byte IsBufferEmpty(ByteBuffer* self)
	{
		return (byte)((*(int*)((uint)self + 4U) == 0) ? 1 : 0);
	}

	internal unsafe static byte* GetBufferData(ByteBuffer* self)
	{
		return *(byte**)self;
	}

	[SpecialName]
	internal unsafe static Dranolin.Threading.Mutex* AssignMutex(Dranolin.Threading.Mutex* self, Dranolin.Threading.Mutex* _Other)
	{
		// Builds self from the value 24 bytes into the other mutex, instead of copying the other
		// mutex's state.
		Module1.InitializeMutex(self, (uint)(*(int*)((uint)_Other + 24U)));
		return self;
	}

	internal unsafe static void ResetTtlTimer(TTLTimer* self)
	{
		Module1.ResetTime((Time*)self);
	}

	internal unsafe static void ResetLogTime(Log* self)
	{
		Module1.ResetTime((Time*)((uint)self + 8U));
	}

	internal unsafe static void ConfigureSslFiles(SSLSocket* self, cwstring* certFile, cwstring* keyFile, cwstring* caFile, cwstring* caDir)
	{
	}

	internal unsafe static void SetPeerRequiredKeyUsage(SSLSocket* self, ResourceHandle* peerRequiredExtKeyUsageOIDs)
	{
		// The handle passed in is released here.
		Module1.ReleaseResourceHandle(peerRequiredExtKeyUsageOIDs);
	}

	internal unsafe static void ResetSslSocket(SSLSocket* self)
	{
	}

	internal unsafe static void SetNoSslCertificateInfo(SSLSocketNoSSL* self, cwstring* issuer, cwstring* subject, cwstring* notBefore, cwstring* notAfter, cwstring* extKeyUsageOIDs)
	{
	}

	internal unsafe static uint GetNoSslState(SSLSocketNoSSL* self)
	{
		return *(uint*)((uint)self + 296U);
	}

	internal unsafe static void ResetOpenSslState(SSLSocketOpenSSL* self)
	{
		*(int*)((uint)self + 296U) = 0;
		*((byte*)((uint)self + 308U)) = 0;
		*(int*)((uint)self + 300U) = 0;
		*(int*)((uint)self + 304U) = 0;
	}

	internal unsafe static void SetOpenSslTimeout(SSLSocketOpenSSL* self, uint s)
	{
	}

	internal unsafe static uint GetOpenSslPending(SSLSocketOpenSSL* self)
	{
		// Forwards the handle stored at offset 296 to OpenSSL's BIO_ctrl and returns the result as
		// unsigned.
		return (uint)BIO_ctrl(*(int*)((uint)self + 296U), 105, 0, null);
	}

	internal unsafe static void ResetOpenSslNState(SSLSocketOpenSSLN* self)
	{
		*(int*)((uint)self + 296U) = 0;
		*((byte*)((uint)self + 308U)) = 0;
		*(int*)((uint)self + 300U) = 0;
		*(int*)((uint)self + 304U) = 0;
	}

	internal unsafe static void SetOpenSslNTimeout(SSLSocketOpenSSLN* self, uint s)
	{
	}

	internal unsafe static SmartCardReader* InitSmartCardReader(SmartCardReader* self)
	{
		Module1.ClearString((cwstring*)self);
		return self;
	}

	internal unsafe static void ReleaseSmartCardReader(SmartCardReader* self)
	{
		Module1.DestroyString((cwstring*)self);
	}

	internal unsafe static void MarkReaderAbsent(SmartCardHandler._SmartCardHandler* self, cwstring* readerName)
	{
		*(int*)Module1.GetReaderPresence((SmartCardList*)((uint)self + 40U), readerName) = 0;
	}

	internal unsafe static void MarkReaderPresent(SmartCardHandler._SmartCardHandler* self, cwstring* readerName)
	{
		*(int*)Module1.GetReaderPresence((SmartCardList*)((uint)self + 40U), readerName) = 1;
	}

	internal unsafe static uint CountWideChars(cwstring* self, char* @string)
	{
		return wcslen(@string);
	}

	internal unsafe static int CompareStringsCaseInsensitive(cwstring* self, sbyte* string1, sbyte* string2)
	{
		return stricmp(string1, string2);
	}

	internal unsafe static cwstring* ClearString(cwstring* self)
	{
		Module1.InitString(self);
		return self;
	}

	[SpecialName]
	internal unsafe static cwstring* AssignString(cwstring* self, cwstring* s)
	{
		// Each assignment first resets self to the empty state and then copies in the new content.
		Module1.InitString(self);
		Module1.SetString(self, s);
		return self;
	}

	internal unsafe static cwstring* AssignAnsiString(cwstring* self, sbyte* s)
	{
		Module1.InitString(self);
		Module1.SetAnsiString(self, s);
		return self;
	}

	internal unsafe static cwstring* AssignAnsiStringWithLength(cwstring* self, sbyte* s, uint len)
	{
		Module1.InitString(self);
		Module1.SetAnsiStringWithLength(self, s, len);
		return self;
	}

	internal unsafe static cwstring* AssignWideString(cwstring* self, char* s)
	{
		Module1.InitString(self);
		Module1.SetWideString(self, s);
		return self;
	}

	internal unsafe static cwstring* AssignWideStringWithLength(cwstring* self, char* s, uint len)
	{
		Module1.InitString(self);
		Module1.SetWideStringWithLength(self, s, len);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsStringNotEqual(cwstring* self, cwstring* s)
	{
		return !Module1.AreStringsEqual(self, s);
	}

	internal unsafe static void AppendAnsiString(cwstring* self, sbyte* s)
	{
		if (s != null)
		{
			// A null source leaves the string unchanged; otherwise strlen supplies the byte count.
			Module1.AppendAnsiStringWithLength(self, s, strlen(s));
		}
	}

	internal unsafe static void AppendWideString(cwstring* self, char* s)
	{
		if (s != null)
		{
			Module1.AppendWideStringWithLength(self, s, Module1.CountWideChars(self, s));
		}
	}

	internal unsafe static void SetAnsiString(cwstring* self, sbyte* s)
	{
		// A null pointer and an empty string both produce the empty string, so
		// SetAnsiStringWithLength never receives length 0.
		if (s == null)
		{
			Module1.EmptyString(self);
			return;
		}
		if (*s == 0)
		{
			Module1.EmptyString(self);
			return;
		}
		Module1.SetAnsiStringWithLength(self, s, strlen(s));
	}

	internal unsafe static void SetWideString(cwstring* self, char* s)
	{
		if (s == null)
		{
			Module1.EmptyString(self);
			return;
		}
		if (*s == 0)
		{
			Module1.EmptyString(self);
			return;
		}
		Module1.SetWideStringWithLength(self, s, Module1.CountWideChars(self, s));
	}

	internal unsafe static byte IsStringAtLeast(cwstring* self, cwstring* s)
	{
		// CompareString with offset 0 and flag 0; a result of 0 or more means self sorts at or
		// after s.
		return (byte)((Module1.CompareString(self, s, 0U, 0) >= 0) ? 1 : 0);
	}

	internal unsafe static void ReleaseStringBuffer(cwstring* self)
	{
		// Frees the buffer at offset 8 if one is present, and always zeroes the slot afterwards.
		if (*(int*)((uint)self + 8U) != 0)
		{
			Module1.FreeMemory((void*)(*(int*)((uint)self + 8U)));
		}
		*(int*)((uint)self + 8U) = 0;
	}

	internal unsafe static char* GetStringChars(cwstring* self)
	{
		return *(char**)self;
	}

	internal unsafe static char* GetStringCharsAlt(cwstring* self)
	{
		return *(char**)self;
	}

	internal unsafe static void ExpandEnvironmentString(cwstring* self)
	{
		uint length = Module1.GetStringLength(self);
		// Starts with room for the current length plus 128 characters, which covers expansions
		// that add up to 128 characters without a second call.
		uint capacity = length + 128U;
		uint bufferChars = capacity + 2U;
		// Bytes for capacity chars plus 2 spare chars, two bytes each; for a 10-char string, capacity is
		// 138 and the request is (138 + 2) * 2 = 280 bytes. Counts that would overflow when
		// doubled are clamped to uint.MaxValue instead of wrapping.
		uint bufferBytes = (bufferChars <= 2147483647U) ? (bufferChars * 2U) : uint.MaxValue;
		char* ptr = (char*)Module1.AllocateMemory(bufferBytes);
		uint expandedLength = ExpandEnvironmentStringsW(Module1.GetStringCharsAlt(self), ptr, capacity);
		// ExpandEnvironmentStringsW returns the required size when the buffer is too small. The
		// call is retried once with exactly that capacity.
		if (expandedLength > capacity)
		{
			Module1.FreeMemory((void*)ptr);
			capacity = expandedLength;
			uint retryChars = capacity + 2U;
			uint retryBytes = (retryChars <= 2147483647U) ? (retryChars * 2U) : uint.MaxValue;
			ptr = (char*)Module1.AllocateMemory(retryBytes);
			expandedLength = ExpandEnvironmentStringsW(Module1.GetStringCharsAlt(self), ptr, capacity);
		}
		// A return of 0 means the expansion failed, and the original text is kept. The temporary
		// buffer is freed on both paths.
		if (expandedLength != 0U)
		{
			Module1.SetWideString(self, ptr);
		}
		Module1.FreeMemory((void*)ptr);
	}

	internal static int IsAlphanumericAscii(int _C)
	{
		int result;
		// Only values below 256 reach isalnum; larger values give 0 directly.
		if (_C < 256)
		{
			result = isalnum(_C);
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static ByteBuffer* ClearByteBuffer(ByteBuffer* self)
	{
		Module1.InitByteBufferStorage(self);
		return self;
	}

	[SpecialName]
	internal unsafe static ByteBuffer* AssignByteBuffer(ByteBuffer* self, ByteBuffer* _Right)
	{
		Module1.InitByteBufferStorage(self);
		Module1.AppendBuffer(self, _Right);
		return self;
	}

	internal unsafe static ByteBuffer* AssignBytes(ByteBuffer* self, byte* str, uint len)
	{
		Module1.InitByteBufferStorage(self);
		Module1.AppendBytes(self, str, len);
		return self;
	}

	internal unsafe static ByteBuffer* AllocateByteBuffer(ByteBuffer* self, uint len)
	{
		Module1.InitByteBufferStorage(self);
		// calloc makes len zero bytes, so the buffer holds len zeros. The temporary block is freed
		// once it has been copied.
		byte* str = (byte*)Module1.calloc(len, 1U);
		Module1.AppendBytes(self, str, len);
		Module1.free((void*)str);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsByteBufferNotEqual(ByteBuffer* self, ByteBuffer* _Right)
	{
		return !Module1.AreByteBuffersEqual(self, _Right);
	}

	internal unsafe static void AppendUInt16(ByteBuffer* self, ushort uint16)
	{
		// Writes the high byte first (big-endian): 0x1234 appends 0x12 and then 0x34.
		Module1.AppendByte(self, (byte)(uint16 >> 8));
		Module1.AppendByte(self, (byte)(uint16 & 255));
	}

	internal unsafe static void FillBytes(ByteBuffer* self, byte content, uint len)
	{
		// Appends len copies of content through a temporary block that is freed afterwards.
		byte* ptr = (byte*)Module1.AllocateMemory(len);
		memset((void*)ptr, content, len);
		Module1.AppendBytes(self, ptr, len);
		Module1.FreeMemory((void*)ptr);
	}

	internal unsafe static ushort ReadUInt16BigEndian(ByteBuffer* self, uint offset)
	{
		// The inverse of AppendUInt16: bytes 0x12 and 0x34 at offset and offset+1 give 0x1234.
		return (ushort)((uint)(*Module1.GetByteAt(self, offset)) << 8 | *Module1.GetByteAt(self, offset + 1U));
	}

	internal unsafe static uint GetExceptionFunction(Dranolin.Exception* self, cwstring* function)
	{
		return 0U;
	}

	internal unsafe static Time* CaptureTime(Time* self)
	{
		Module1.StoreTickCount(self);
		return self;
	}

	internal unsafe static void StoreTickCount(Time* self)
	{
		*(long*)self = (long)GetTickCount64();
	}

	internal unsafe static uint GetElapsedTicks(Time* self)
	{
		// Milliseconds since the stored tick count, cut to 32 bits.
		return (uint)((long)GetTickCount64() - *(long*)self);
	}

	internal unsafe static ulong GetFileTimeUtc(Time* self)
	{
		// Converts Unix seconds to FILETIME units: 100-ns ticks since 1601. One second is
		// 10,000,000 ticks, and the constant is the tick count from 1601 to 1970, so 0 seconds
		// gives 116444736000000000.
		return (ulong)(int)Module1.GetCurrentTimeSeconds() * 10000000UL + 116444736000000000UL;
	}

	internal unsafe static void GetLocalSystemTime(Time* self, _SYSTEMTIME* sysTime)
	{
		GetLocalTime(sysTime);
	}

	internal static void BeginTimerResolution()
	{
		// Requests 1 ms timer resolution; each call should be paired with EndTimerResolution and
		// the same period.
		timeBeginPeriod(1U);
	}

	internal static void EndTimerResolution()
	{
		timeEndPeriod(1U);
	}

	internal unsafe static void ResetTimerThread(TimerSecEventDriven._TimerSecEventDriven* self)
	{
		Module1.ReleaseThread((Dranolin.Threading.Thread*)self);
	}

	internal unsafe static void StartTimerSecEventDriven(TimerSecEventDriven* self)
	{
		*((byte*)((uint)self + 56U)) = 0;
		Module1.StartTtlTimerSec((TTLTimerSec*)((uint)self + 40U), (uint)(*(int*)((uint)self + 64U)));
		Module1.StartThread((Dranolin.Threading.Thread*)self);
	}

	internal unsafe static void RestartTimerSecEventDriven(TimerSecEventDriven* self)
	{
		*((byte*)((uint)self + 56U)) = 0;
		Module1.StartTtlTimerSec((TTLTimerSec*)((uint)self + 40U), (uint)(*(int*)((uint)self + 64U)));
	}

	internal unsafe static void MarkTimerSecStopped(TimerSecEventDriven* self)
	{
		*((byte*)((uint)self + 56U)) = 1;
	}

	internal unsafe static byte IsTimerSecStopped(TimerSecEventDriven* self)
	{
		return *((byte*)((uint)self + 56U));
	}

	internal unsafe static void StartScheduler(Scheduler* self)
	{
		// The scheduler's thread pointer is stored 4 bytes into the object.
		Module1.StartThread(*(Dranolin.Threading.Thread**)((uint)self + 4U));
	}

	internal unsafe static void* DestroyLog(Log* self, uint __flags)
	{
		// Bit 1 of the flags chooses whether the log object's memory is freed after its time field
		// is reset.
		Module1.ResetLogTime(self);
		if ((__flags & 1U) != 0U)
		{
			Module1.delete((void*)self);
		}
		return self;
	}

	internal unsafe static void* DestroyLogMessageVector(LogMessageVector* self, uint __flags)
	{
		Module1.ReleaseLogMessageVector(self);
		if ((__flags & 1U) != 0U)
		{
			Module1.delete((void*)self);
		}
		return self;
	}

	internal unsafe static void DispatchLogMessage(Dranolin.Log.LogDispatcher* self, Dranolin.Log.LogMessage* lm)
	{
		// Holds the dispatcher's mutex at offset 24 for the whole unlocked dispatch.
		Module1.EnterMutex((Dranolin.Threading.Mutex*)((uint)self + 24U));
		Module1.DispatchLogMessageUnlocked(self, lm, 0);
		Module1.LeaveMutex((Dranolin.Threading.Mutex*)((uint)self + 24U));
	}

	internal unsafe static void GetDynamicAttribute(DynamicDataObject* self, cwstring* attributeName, cwstring* target)
	{
		// The attribute value is read first and then has its environment variables expanded in
		// place.
		Module1.ReadStringAttribute(self, attributeName, target);
		Module1.ExpandEnvironmentString(target);
	}

	internal unsafe static void GetDynamicAttributeWithDefault(DynamicDataObject* self, cwstring* attributeName, cwstring* target, cwstring* defaultValue)
	{
		// Fills target from the attribute, or from defaultValue, and then expands environment
		// variables in the result.
		Module1.SetStringAttribute(self, attributeName, target, defaultValue);
		Module1.ExpandEnvironmentString(target);
	}
}
