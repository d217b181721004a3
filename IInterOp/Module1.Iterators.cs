internal partial class Module1
{
	/// <summary>
	/// Returns the IpcRpc** stored at _It by going through ReadIpcRpcIterator with the
	/// unchanged-base tag, so the result is simply *_It. _It must not be null because it is
	/// dereferenced directly.
	/// </summary>
	internal unsafe static Dranolin.IPC.IpcRpc** UnwrapIpcRpcIterator(Dranolin.IPC.IpcRpc*** _It)
	{
		Dranolin.IPC.IpcRpc** result = ReadIpcRpcIterator(_It, default(std._Unchanged_checked_iterator_base_type_tag));
		return result;
	}

	/// <summary>
	/// Returns tag as given. first and last are not read, so the same tag pointer comes back for
	/// any range, including an empty one.
	/// </summary>
	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagIpcRpc(std.random_access_iterator_tag* tag, Dranolin.IPC.IpcRpc*** first, Dranolin.IPC.IpcRpc*** last)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	/// <summary>
	/// Yields a default-valued move tag no matter which iterator is passed, and the iterator is not
	/// read. The Copy*Range methods below take a tag of this type as moveTag and ignore it.
	/// </summary>
	internal unsafe static std._Undefined_move_tag UndefinedMoveTagIpcRpc(Dranolin.IPC.IpcRpc*** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// Same unwrapping as UnwrapIpcRpcIterator, but for er elements: ReadErIterator returns *_It
	/// unchanged.
	/// </summary>
	internal unsafe static std.er* UnwrapErIterator(std.er** _It)
	{
		std.er* result = ReadErIterator(_It, default(std._Unchanged_checked_iterator_base_type_tag));
		return result;
	}

	/// <summary>
	/// Identity on tag, with first and last unused, like the other IdentityRandomAccessTag methods.
	/// </summary>
	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagEr(std.random_access_iterator_tag* tag, std.er** first, std.er** last)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std._Undefined_move_tag UndefinedMoveTagEr(std.er** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// As with the other UndefinedMoveTag methods, the iterator is ignored and a default tag is
	/// returned.
	/// </summary>
	internal unsafe static std._Undefined_move_tag UndefinedMoveTagLogMessage(Dranolin.Log.LogMessage** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	internal unsafe static std._Undefined_move_tag UndefinedMoveTagDynToken(Dranolin.DynToken.DynToken** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// Unwraps a ByteBuffer iterator to the raw pointer it holds, through ReadByteBufferIterator.
	/// </summary>
	internal unsafe static Dranolin.ByteBuffer* UnwrapByteBufferIterator(Dranolin.ByteBuffer** _It)
	{
		Dranolin.ByteBuffer* result = ReadByteBufferIterator(_It, default(std._Unchanged_checked_iterator_base_type_tag));
		return result;
	}

	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagByteBuffer(std.random_access_iterator_tag* tag, Dranolin.ByteBuffer** first, Dranolin.ByteBuffer** last)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std._Undefined_move_tag UndefinedMoveTagByteBuffer(Dranolin.ByteBuffer** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// The body is empty, so the range [_First, _Last) is left untouched and _Al is unused. Unlike
	/// the other element types, uint gets no per-element Destroy*Element call.
	/// </summary>
	internal unsafe static void DestroyUintRange(uint* _First, uint* _Last, std.UIntAllocator* _Al, std._Scalar_ptr_iterator_tag tag)
	{
	}

	/// <summary>
	/// Unwraps a uint iterator to the pointer it holds, through ReadUintIterator.
	/// </summary>
	internal unsafe static uint* UnwrapUintIterator(uint** _It)
	{
		uint* result = ReadUintIterator(_It, default(std._Unchanged_checked_iterator_base_type_tag));
		return result;
	}

	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagUint(std.random_access_iterator_tag* tag, uint** first, uint** last)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std._Undefined_move_tag UndefinedMoveTagUint(uint** iterator)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// The allocator is ignored. Teardown goes through DestroySchedulerEntryElement and then
	/// FreeSchedulerEntry with flags 0, so inr runs on the entry but its storage is not deleted.
	/// </summary>
	internal unsafe static void DestroySchedulerEntry(std.SchedulerEntryAllocator* allocator, Dranolin.Time.SchedulerEntry* _Ptr)
	{
		DestroySchedulerEntryElement(_Ptr);
	}

	/// <summary>
	/// Same path as DestroySchedulerEntry: gwx runs through FreeSyncClientResponse with flags 0,
	/// and the storage is not deleted.
	/// </summary>
	internal unsafe static void DestroySyncClientResponse(std.SyncClientResponseDomainAllocator* allocator, Dranolin.Prod.SOG.SyncClientResponseDomain* _Ptr)
	{
		DestroySyncClientResponseElement(_Ptr);
	}

	/// <summary>
	/// The allocator is unused. _Ptr and then _Val are passed to inc in that order, and nothing is
	/// returned.
	/// </summary>
	internal unsafe static void ConstructErValue(std.ErAllocator* allocator, std.er* _Ptr, std.er* _Val)
	{
		inc(_Ptr, _Val);
	}

	/// <summary>
	/// Ends in FreeEr with flags 0, so gls runs but the er memory stays allocated.
	/// </summary>
	internal unsafe static void DestroyErValue(std.ErAllocator* allocator, std.er* _Ptr)
	{
		DestroyErElement(_Ptr);
	}

	/// <summary>
	/// Works in place. The same pointer is viewed as a const_iterator for NormalizeEnIterator and
	/// then returned as a mutable iterator, so any change NormalizeEnIterator makes is visible
	/// through the result.
	/// </summary>
	internal unsafe static std.en.iterator* AsMutableIterator(std.en.iterator* _Tmp)
	{
		NormalizeEnIterator((std.en.const_iterator*)_Tmp);
		std.en.iterator* result = _Tmp;
		return result;
	}

	/// <summary>
	/// The allocator is unused. _Ptr and then _Val go to ine.
	/// </summary>
	internal unsafe static void ConstructLogMessageValue(std.LogMessageAllocator* allocator, Dranolin.Log.LogMessage* _Ptr, Dranolin.Log.LogMessage* _Val)
	{
		ine(_Ptr, _Val);
	}

	/// <summary>
	/// Flags-0 teardown of a LogMessage: gma runs and there is no delete.
	/// </summary>
	internal unsafe static void DestroyLogMessageValue(std.LogMessageAllocator* allocator, Dranolin.Log.LogMessage* _Ptr)
	{
		DestroyLogMessageElement(_Ptr);
	}

	/// <summary>
	/// The allocator is unused. _Ptr and then _Val go to ing.
	/// </summary>
	internal unsafe static void ConstructDynTokenValue(std.DynTokenAllocator* allocator, Dranolin.DynToken.DynToken* _Ptr, Dranolin.DynToken.DynToken* _Val)
	{
		ing(_Ptr, _Val);
	}

	internal unsafe static void DestroyDynTokenValue(std.DynTokenAllocator* allocator, Dranolin.DynToken.DynToken* _Ptr)
	{
		DestroyDynTokenElement(_Ptr);
	}

	/// <summary>
	/// The allocator is unused. _Ptr and then _Val go to ini.
	/// </summary>
	internal unsafe static void ConstructByteBufferValue(std.ByteBufferAllocator* allocator, Dranolin.ByteBuffer* _Ptr, Dranolin.ByteBuffer* _Val)
	{
		ini(_Ptr, _Val);
	}

	internal unsafe static void DestroyByteBufferValue(std.ByteBufferAllocator* allocator, Dranolin.ByteBuffer* _Ptr)
	{
		DestroyByteBufferElement(_Ptr);
	}

	/// <summary>
	/// Each Read*Iterator method with the unchanged-base tag dereferences _It once and returns that
	/// pointer. The tag only selects the overload and is never read.
	/// </summary>
	internal unsafe static Dranolin.Threading.Thread** ReadThreadIterator(Dranolin.Threading.Thread*** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.Threading.Thread** result = *_It;
		return result;
	}

	internal unsafe static Dranolin.Log.Log** ReadLogIterator(Dranolin.Log.Log*** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.Log.Log** result = *_It;
		return result;
	}

	internal unsafe static Dranolin.Data.DynamicDataObject** ReadDataObjectIterator(Dranolin.Data.DynamicDataObject*** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.Data.DynamicDataObject** result = *_It;
		return result;
	}

	internal unsafe static Dranolin.Time.SchedulerEntry* ReadSchedulerEntryIterator(Dranolin.Time.SchedulerEntry** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.Time.SchedulerEntry* result = *_It;
		return result;
	}

	/// <summary>
	/// Takes the different-base path: ReadErDifferentIterator hands _It to iox instead of
	/// dereferencing it, and whatever iox returns is the result.
	/// </summary>
	internal unsafe static std.er* UnwrapErDifferentIterator(std.ng* _It)
	{
		std.er* result = ReadErDifferentIterator(_It, default(std._Different_checked_iterator_base_type_tag));
		return result;
	}

	/// <summary>
	/// Returns a default non-scalar-pointer tag. Neither iterator nor pointer is read.
	/// </summary>
	internal unsafe static std._Nonscalar_ptr_iterator_tag UndefinedErDifferentTag(std.ng* iterator, std.er** pointer)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	/// <summary>
	/// Different-base unwrap for DynToken: the result comes from iov through
	/// ReadDynTokenDifferentIterator.
	/// </summary>
	internal unsafe static Dranolin.DynToken.DynToken* UnwrapDynTokenDifferentIterator(std.VectorBase* _It)
	{
		Dranolin.DynToken.DynToken* result = ReadDynTokenDifferentIterator(_It, default(std._Different_checked_iterator_base_type_tag));
		return result;
	}

	internal unsafe static std._Nonscalar_ptr_iterator_tag UndefinedDynTokenDifferentTag(std.VectorBase* iterator, Dranolin.DynToken.DynToken** pointer)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static Dranolin.DynToken.DynToken* ReadDynTokenIterator(Dranolin.DynToken.DynToken** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.DynToken.DynToken* result = *_It;
		return result;
	}

	/// <summary>
	/// Different-base unwrap for ByteBuffer: the result comes from iow through
	/// ReadByteBufferDifferentIterator.
	/// </summary>
	internal unsafe static Dranolin.ByteBuffer* UnwrapByteBufferDifferentIterator(std.BufferListBase* _It)
	{
		Dranolin.ByteBuffer* result = ReadByteBufferDifferentIterator(_It, default(std._Different_checked_iterator_base_type_tag));
		return result;
	}

	internal unsafe static std._Nonscalar_ptr_iterator_tag UndefinedByteBufferDifferentTag(std.BufferListBase* iterator, Dranolin.ByteBuffer** pointer)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	/// <summary>
	/// Different-base unwrap for uint: the result comes from ioy through ReadUintDifferentIterator.
	/// </summary>
	internal unsafe static uint* UnwrapUintDifferentIterator(std.nk* _It)
	{
		uint* result = ReadUintDifferentIterator(_It, default(std._Different_checked_iterator_base_type_tag));
		return result;
	}

	/// <summary>
	/// Unlike the other Undefined*DifferentTag methods, this returns the scalar-pointer tag. That
	/// is the tag type DestroyUintRange accepts.
	/// </summary>
	internal unsafe static std._Scalar_ptr_iterator_tag UndefinedUintDifferentTag(std.nk* iterator, uint** pointer)
	{
		std._Scalar_ptr_iterator_tag result = default(std._Scalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static Dranolin.Log.LogMessage* ReadLogMessageIterator(Dranolin.Log.LogMessage** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.Log.LogMessage* result = *_It;
		return result;
	}

	/// <summary>
	/// Forwards _First, _Last, _Dest and _Al to ioh in that order and returns ioh's result. moveTag
	/// and rangeTag are ignored, as in every Copy*Range method here.
	/// </summary>
	internal unsafe static Dranolin.Threading.Thread** CopyThreadRange(Dranolin.Threading.Thread** _First, Dranolin.Threading.Thread** _Last, Dranolin.Threading.Thread** _Dest, std.ThreadPtrAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.Threading.Thread** result = ioh(_First, _Last, _Dest, _Al);
		return result;
	}

	/// <summary>
	/// Forwards the range, destination and allocator to iig and returns its result.
	/// </summary>
	internal unsafe static Dranolin.Data.DynamicDataObject** CopyDataObjectRange(Dranolin.Data.DynamicDataObject** _First, Dranolin.Data.DynamicDataObject** _Last, Dranolin.Data.DynamicDataObject** _Dest, std.DataObjectPtrAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.Data.DynamicDataObject** result = iig(_First, _Last, _Dest, _Al);
		return result;
	}

	/// <summary>
	/// Forwards the range, destination and allocator to ioi and returns its result.
	/// </summary>
	internal unsafe static Dranolin.IPC.IpcRpc** CopyIpcRpcRange(Dranolin.IPC.IpcRpc** _First, Dranolin.IPC.IpcRpc** _Last, Dranolin.IPC.IpcRpc** _Dest, std.IpcRpcPtrAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.IPC.IpcRpc** result = ioi(_First, _Last, _Dest, _Al);
		return result;
	}

	internal unsafe static Dranolin.IPC.IpcRpc** ReadIpcRpcIterator(Dranolin.IPC.IpcRpc*** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.IPC.IpcRpc** result = *_It;
		return result;
	}

	/// <summary>
	/// Forwards the er range, destination and allocator to ioj and returns its result.
	/// </summary>
	internal unsafe static std.er* CopyErRange(std.er* _First, std.er* _Last, std.er* _Dest, std.ErAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		std.er* result = ioj(_First, _Last, _Dest, _Al);
		return result;
	}

	internal unsafe static std.er* ReadErIterator(std.er** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		std.er* result = *_It;
		return result;
	}

	/// <summary>
	/// Forwards the LogMessage range, destination and allocator to iol and returns its result.
	/// </summary>
	internal unsafe static Dranolin.Log.LogMessage* CopyLogMessageRange(Dranolin.Log.LogMessage* _First, Dranolin.Log.LogMessage* _Last, Dranolin.Log.LogMessage* _Dest, std.LogMessageAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.Log.LogMessage* result = iol(_First, _Last, _Dest, _Al);
		return result;
	}

	/// <summary>
	/// Forwards the DynToken range, destination and allocator to iis and returns its result.
	/// </summary>
	internal unsafe static Dranolin.DynToken.DynToken* CopyDynTokenRange(Dranolin.DynToken.DynToken* _First, Dranolin.DynToken.DynToken* _Last, Dranolin.DynToken.DynToken* _Dest, std.DynTokenAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.DynToken.DynToken* result = iis(_First, _Last, _Dest, _Al);
		return result;
	}

	/// <summary>
	/// Forwards the ByteBuffer range, destination and allocator to ioo and returns its result.
	/// </summary>
	internal unsafe static Dranolin.ByteBuffer* CopyByteBufferRange(Dranolin.ByteBuffer* _First, Dranolin.ByteBuffer* _Last, Dranolin.ByteBuffer* _Dest, std.ByteBufferAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		Dranolin.ByteBuffer* result = ioo(_First, _Last, _Dest, _Al);
		return result;
	}

	internal unsafe static Dranolin.ByteBuffer* ReadByteBufferIterator(Dranolin.ByteBuffer** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		Dranolin.ByteBuffer* result = *_It;
		return result;
	}

	/// <summary>
	/// Forwards the uint range, destination and allocator to ioq and returns its result.
	/// </summary>
	internal unsafe static uint* CopyUintRange(uint* _First, uint* _Last, uint* _Dest, std.UIntAllocator* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
	{
		uint* result = ioq(_First, _Last, _Dest, _Al);
		return result;
	}

	internal unsafe static uint* ReadUintIterator(uint** _It, std._Unchanged_checked_iterator_base_type_tag tag)
	{
		uint* result = *_It;
		return result;
	}

	/// <summary>
	/// Passes flags 0 to FreeSchedulerEntry. Bit 0 is clear, so only inr runs and the entry's
	/// memory stays allocated for whoever owns it.
	/// </summary>
	internal unsafe static void DestroySchedulerEntryElement(Dranolin.Time.SchedulerEntry* _Ptr)
	{
		FreeSchedulerEntry(_Ptr, 0u);
	}

	internal unsafe static void DestroySyncClientResponseElement(Dranolin.Prod.SOG.SyncClientResponseDomain* _Ptr)
	{
		FreeSyncClientResponse(_Ptr, 0u);
	}

	internal unsafe static void DestroyErElement(std.er* _Ptr)
	{
		FreeEr(_Ptr, 0u);
	}

	internal unsafe static void DestroyLogMessageElement(Dranolin.Log.LogMessage* _Ptr)
	{
		FreeLogMessage(_Ptr, 0u);
	}

	internal unsafe static void DestroyDynTokenElement(Dranolin.DynToken.DynToken* _Ptr)
	{
		FreeDynToken(_Ptr, 0u);
	}

	internal unsafe static void DestroyByteBufferElement(Dranolin.ByteBuffer* _Ptr)
	{
		FreeByteBuffer(_Ptr, 0u);
	}

	/// <summary>
	/// Runs inr on pointer, then deletes it only when bit 0 of flags is set. For example, flags 0
	/// or 2 keep the memory, while 1 or 3 delete it. The original address is returned in every
	/// case, and after a delete it must not be dereferenced.
	/// </summary>
	internal unsafe static void* FreeSchedulerEntry(Dranolin.Time.SchedulerEntry* pointer, uint flags)
	{
		// This must come before the delete so that inr receives the pointer while its memory is
		// still allocated.
		inr(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// Same flag rule as FreeSchedulerEntry, with gwx in place of inr.
	/// </summary>
	internal unsafe static void* FreeSyncClientResponse(Dranolin.Prod.SOG.SyncClientResponseDomain* pointer, uint flags)
	{
		gwx(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// Same flag rule as FreeSchedulerEntry, with gls in place of inr.
	/// </summary>
	internal unsafe static void* FreeEr(std.er* pointer, uint flags)
	{
		gls(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// Same flag rule as FreeSchedulerEntry, with gma in place of inr.
	/// </summary>
	internal unsafe static void* FreeLogMessage(Dranolin.Log.LogMessage* pointer, uint flags)
	{
		gma(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// Same flag rule as FreeSchedulerEntry, with gvp in place of inr.
	/// </summary>
	internal unsafe static void* FreeDynToken(Dranolin.DynToken.DynToken* pointer, uint flags)
	{
		gvp(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// Same flag rule as FreeSchedulerEntry, with gqc in place of inr.
	/// </summary>
	internal unsafe static void* FreeByteBuffer(Dranolin.ByteBuffer* pointer, uint flags)
	{
		gqc(pointer);
		if ((flags & 1u) != 0)
		{
			delete(pointer);
		}
		void* result = pointer;
		return result;
	}

	/// <summary>
	/// The allocator is unused. _Ptr and then _Val go to ior.
	/// </summary>
	internal unsafe static void ConstructSchedulerEntryValue(std.SchedulerEntryAllocator* allocator, Dranolin.Time.SchedulerEntry* _Ptr, Dranolin.Time.SchedulerEntry* _Val)
	{
		ior(_Ptr, _Val);
	}

	/// <summary>
	/// The tag only selects this overload. _It is passed to iox unchanged, and its result is
	/// returned.
	/// </summary>
	internal unsafe static std.er* ReadErDifferentIterator(std.ng* _It, std._Different_checked_iterator_base_type_tag tag)
	{
		std.er* result = iox(_It);
		return result;
	}

	internal unsafe static Dranolin.DynToken.DynToken* ReadDynTokenDifferentIterator(std.VectorBase* _It, std._Different_checked_iterator_base_type_tag tag)
	{
		Dranolin.DynToken.DynToken* result = iov(_It);
		return result;
	}

	internal unsafe static Dranolin.ByteBuffer* ReadByteBufferDifferentIterator(std.BufferListBase* _It, std._Different_checked_iterator_base_type_tag tag)
	{
		Dranolin.ByteBuffer* result = iow(_It);
		return result;
	}

	internal unsafe static uint* ReadUintDifferentIterator(std.nk* _It, std._Different_checked_iterator_base_type_tag tag)
	{
		uint* result = ioy(_It);
		return result;
	}

	/// <summary>
	/// Identity on tag. The iterator argument is not read.
	/// </summary>
	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagThread(std.random_access_iterator_tag* tag, Dranolin.Threading.Thread*** iterator)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagDataObject(std.random_access_iterator_tag* tag, Dranolin.Data.DynamicDataObject*** iterator)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagIpcRpcIterator(std.random_access_iterator_tag* tag, Dranolin.IPC.IpcRpc*** iterator)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}

	internal unsafe static std.random_access_iterator_tag* IdentityRandomAccessTagUintIterator(std.random_access_iterator_tag* tag, uint** iterator)
	{
		std.random_access_iterator_tag* result = tag;
		return result;
	}
}
