using System;
internal partial class Module1 {
    /// <summary>
    /// Appends length copies of value to self by filling a temporary native block of that size,
    /// handing it to gqi and then passing it to ipp. The order matters: the block must be filled
    /// before gqi reads it and must not be released until after. A length of zero still goes
    /// through the allocate, append and release steps.
    /// </summary>
    internal static unsafe void ByteBufferAppendRepeated(Dranolin.ByteBuffer* self, byte value, uint length) {
        byte* buffer = (byte*)ipz(length);
        memset((void*)buffer, value, length);
        gqi(self, buffer, length);
        ipp((void*)buffer);
    }
    internal static unsafe ushort ByteBufferReadUInt16(Dranolin.ByteBuffer* self, uint offset) {
        // Reads two bytes big-endian: the byte at offset is the high byte and the one at offset +
        // 1 the low byte. For bytes 0x12, 0x34 the result is 0x1234. The caller must ensure offset
        // + 1 is inside the buffer.
        ushort result = (ushort)((uint)(*gqe(self, offset)) << 8 | *gqe(self, offset + 1u));
        return result;
    }
    internal static unsafe uint ExceptionGetFunctionId(Dranolin.Exception* self, Dranolin.cwstring* function) {
        // Always returns zero whatever function is passed; self and function are not read.
        uint result = 0u;
        return result;
    }
    /// <summary>
    /// The start mark is taken at construction, so a fresh Time measures from its own creation.
    /// </summary>
    internal static unsafe Dranolin.Time.Time* TimeConstruct(Dranolin.Time.Time* self) {
        TimeReset(self);
        return self;
    }
    /// <summary>
    /// Stores the current GetTickCount64 value in the first eight bytes of self; later elapsed
    /// readings subtract from this mark.
    /// </summary>
    internal static unsafe void TimeReset(Dranolin.Time.Time* self) {
        *(long*)self = (long)GetTickCount64();
    }
    /// <summary>
    /// Elapsed time is the 64-bit tick difference cut down to 32 bits, so it wraps after about 49.7
    /// days (2^32 ms). For example, a mark of 1000 read at 6000 gives 5000.
    /// </summary>
    internal static unsafe uint TimeElapsedMilliseconds(Dranolin.Time.Time* self) {
        uint result = (uint)((long)GetTickCount64() - *(long*)self);
        return result;
    }
    internal static unsafe ulong TimeNowFileTime(Dranolin.Time.Time* self) {
        // Turns the seconds from grt into a Windows FILETIME: seconds times 10,000,000 gives
        // 100-ns units, and 116444736000000000 is the count of such units from 1601-01-01 to
        // 1970-01-01. For example, 1 second gives 116444736010000000. The value goes through int
        // first, so it is read as a signed 32-bit value before being widened.
        ulong result = (ulong)(int)grt() * 10000000ul + 116444736000000000ul;
        return result;
    }
    /// <summary>
    /// self is not used; the result is the current local wall-clock time, not the stored mark.
    /// </summary>
    internal static unsafe void TimeGetLocalTime(Dranolin.Time.Time* self, _SYSTEMTIME* sysTime) {
        GetLocalTime(sysTime);
    }
    /// <summary>
    /// Asks Windows for a 1 ms timer resolution. Each call must be matched by one
    /// EndHighResolutionTimer with the same period.
    /// </summary>
    internal static void BeginHighResolutionTimer() {
        timeBeginPeriod(1u);
    }
    /// <summary>
    /// Undoes one BeginHighResolutionTimer; the period 1 must match the value passed there.
    /// </summary>
    internal static void EndHighResolutionTimer() {
        timeEndPeriod(1u);
    }
    internal static unsafe void TimerSecEventDrivenDestruct(Dranolin.Time.TimerSecEventDriven._TimerSecEventDriven* self) {
        glv((Dranolin.Threading.Thread*)self);
    }
    /// <summary>
    /// Scalar deleting destructor pattern: it always runs the destructor, and bit 0 of flags
    /// decides whether the memory is also freed. The pointer is returned either way. The other
    /// ...DeletingDestructor methods here follow the same rule.
    /// </summary>
    internal static unsafe void* LogDeletingDestructor(Dranolin.Log.Log* self, uint flags) {
        gmc(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void* NpDeletingDestructor(std.np* self, uint flags) {
        hjc(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    /// <summary>
    /// Reads the attribute with no default, then post-processes target with gpr. Its variant below
    /// does the same with a default value.
    /// </summary>
    internal static unsafe void GetAttributeString(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target) {
        gtz(self, attributeName, target);
        gpr(target);
    }
    internal static unsafe void GetAttributeString(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target, Dranolin.cwstring* defaultValue) {
        GetAttribute(self, attributeName, target, defaultValue);
        gpr(target);
    }
    internal static unsafe void GetAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target, Dranolin.cwstring* defaultValue) {
        // The trailing 1 makes gtz use defaultValue; the overload without a default passes 0
        // instead.
        gtz(self, attributeName, target, defaultValue, (byte)1);
    }
    internal static unsafe void GetAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, uint* target) {
        // Passes 0 both as the default and as the use-default flag, so no fallback value is
        // supplied.
        gtz(self, attributeName, target, 0u, (byte)0);
    }
    internal static unsafe void GetAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, uint* target, uint defaultValue) {
        gtz(self, attributeName, target, defaultValue, (byte)1);
    }
    internal static unsafe void GetAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, std.CwStringList* target, std.CwStringList* defaultValue, sbyte* stringSeperator) {
        gtz(self, attributeName, target, defaultValue, (byte)1, stringSeperator);
    }
    internal static unsafe void* DynamicDataAttributeDeletingDestructor(Dranolin.Data.DynamicDataAttribute* self, uint flags) {
        gun(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void* DynamicDataObjectDeletingDestructor(Dranolin.Data.DynamicDataObject* self, uint flags) {
        guo(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe Dranolin.Win32.CServiceController* ServiceControllerConstruct(Dranolin.Win32.CServiceController* self, Dranolin.Win32.CServiceBase* serviceBase, Dranolin.Log.LogDispatcher* log) {
        gvc(self, serviceBase, log);
        return self;
    }
    /// <summary>
    /// Plain function entry point for the Service Control Manager. It forwards to the single
    /// instance kept in djy, because the Win32 callback carries no object pointer.
    /// </summary>
    internal static unsafe void ServiceMainThunk(uint dwArgc, sbyte** lpszArgv) {
        gve(djy, dwArgc, lpszArgv);
    }
    /// <summary>
    /// Control handler callback. It also routes through djy rather than through lpContext, and
    /// returns gvg's status unchanged to the SCM.
    /// </summary>
    internal static unsafe uint ServiceCtrlHandlerThunk(uint dwCtrlCode, uint dwEventType, void* lpEventData, void* lpContext) {
        uint result = gvg(djy, dwCtrlCode, dwEventType, lpEventData, lpContext);
        return result;
    }
    internal static unsafe void ServiceControlManagerClose(Dranolin.Win32.CServiceControlManager* self) {
        // The first field holds the SCM handle. Zero means it was never opened, so
        // CloseServiceHandle is skipped. The field is not cleared afterwards, so a second call
        // would close the same handle again.
        if (*(long*)self != 0L) {
            CloseServiceHandle(*(long*)self);
        }
    }
    internal static unsafe void DestroyNq(std.nq* self) {
        hgu((std.mk*)self);
    }
    internal static unsafe uint DynTokenGetSize(Dranolin.DynToken.DynToken* self) {
        uint result = (uint)hgy((std.mk*)self);
        return result;
    }
    internal static unsafe void DynTokenClear(Dranolin.DynToken.DynToken* self) {
        hhb((std.mk*)self);
    }
    internal static unsafe std.nq* NqAssign(std.nq* self, std.nq* other) {
        hgt((std.mk*)self, (std.mk*)other);
        return self;
    }
    internal static unsafe void SyncUserTokenDestruct(Dranolin.DynToken.SyncUserToken* self) {
        gvp((Dranolin.DynToken.DynToken*)self);
    }
    internal static unsafe std.nq* NqCopyConstruct(std.nq* self, std.nq* other) {
        hgv((std.mk*)self, (std.mk*)other);
        std.nq* result = self;
        return result;
    }
    internal static unsafe byte SyncMessageTokenCheckElement(Dranolin.DynToken.SyncMessageToken* self, Dranolin.DynToken.DynElementID eid) {
        byte result = 0;
        // Looks up element eid with flag 1. Status codes 1 to 5 count as present (result 1); any
        // other status, including 0, gives 0.
        uint status = gwe((Dranolin.DynToken.DynToken*)self, eid, 1);
        switch (status) {
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
            result = 1;
            break;
        }
        return result;
    }
    /// <summary>
    /// self is not used; the socket handle comes in as s. The Winsock result is returned as is (0
    /// on success, SOCKET_ERROR on failure), so the caller reads details through SocketLastError.
    /// </summary>
    internal static unsafe int SocketClose(Dranolin.Net.Socket* self, ulong s) {
        int result = closesocket(s);
        return result;
    }
    internal static unsafe uint SocketLastError(Dranolin.Net.Socket* self) {
        uint result = (uint)WSAGetLastError();
        return result;
    }
    internal static unsafe int SocketIoctl(Dranolin.Net.Socket* self, ulong s, uint cmd, uint* argp) {
        int result = ioctlsocket(s, (int)cmd, argp);
        return result;
    }
    /// <summary>
    /// The SSLSocketNoSSL variant has no TLS, so certificate, verification, reset and timeout
    /// settings are accepted and ignored.
    /// </summary>
    internal static unsafe void NoSslSetCertificates(Dranolin.Net.SSLSocketNoSSL* self, Dranolin.cwstring* certFile, Dranolin.cwstring* keyFile, Dranolin.cwstring* caFile, Dranolin.cwstring* caDir) {
    }
    internal static unsafe void NoSslSetPeerVerifyOptions(Dranolin.Net.SSLSocketNoSSL* self, uint sslPeerVerifyOptions) {
    }
    internal static unsafe void NoSslSetPeerRequirements(Dranolin.Net.SSLSocketNoSSL* self, Dranolin.cwstring* issuer, Dranolin.cwstring* subject, Dranolin.cwstring* notBefore, Dranolin.cwstring* notAfter, Dranolin.cwstring* extKeyUsageOIDs) {
    }
    internal static unsafe void NoSslReset(Dranolin.Net.SSLSocketNoSSL* self) {
    }
    internal static unsafe void NoSslSetTimeout(Dranolin.Net.SSLSocketNoSSL* self, uint timeoutMilliseconds) {
    }
    internal static unsafe void FormatCertTime(asn1_string_st* tm, sbyte* buf) {
        *buf = 0;
        bio_st* bio = BIO_new(BIO_s_mem());
        if (bio != null) {
            if (ASN1_TIME_print(bio, tm) != 0) {
                // The read is capped at 255 bytes, so a longer printed time is cut short; any read
                // of one byte or more is terminated just after its last byte.
                int read = BIO_read(bio, (void*)buf, 255);
                if (read > 0) {
                    buf[read] = 0;
                }
            }
            // The memory BIO is freed on every path once it was created.
            BIO_free(bio);
        }
    }
    /// <summary>
    /// Verify callback that leaves OpenSSL's own verdict for each certificate unchanged.
    /// </summary>
    internal static unsafe int PassVerifyResult(int ok, x509_store_ctx_st* store) {
        int result = ok;
        return result;
    }
    internal static unsafe int VerifyCertChain(x509_store_ctx_st* store, void* arg) {
        // Certificate-verify callback that runs OpenSSL's default chain check without extra
        // checks; arg is not used.
        int result = X509_verify_cert(store);
        return result;
    }
    internal static unsafe void FormatAsn1Time(asn1_string_st* tm, sbyte* buf) {
        *buf = 0;
        bio_st* bio = BIO_new(BIO_s_mem());
        if (bio != null) {
            if (ASN1_TIME_print(bio, tm) != 0) {
                int read = BIO_read(bio, (void*)buf, 255);
                if (read > 0) {
                    buf[read] = 0;
                }
            }
            BIO_free(bio);
        }
    }
    /// <summary>
    /// Like PassVerifyResult, it returns OpenSSL's preverify result unchanged.
    /// </summary>
    internal static unsafe int ForwardVerifyResult(int ok, x509_store_ctx_st* store) {
        int result = ok;
        return result;
    }
    internal static unsafe int CheckCertChain(x509_store_ctx_st* store, void* arg) {
        int result = X509_verify_cert(store);
        return result;
    }
    /// <summary>
    /// Named pipes have no port, so the value is ignored.
    /// </summary>
    internal static unsafe void NamedPipeSetPort(Dranolin.Net.SocketNamedPipe* self, uint port) {
    }
    internal static unsafe void DestroyFp(std.fp* self) {
        hhy((std.DmContainer*)self);
    }
    internal static unsafe void SmartCardHandlerDestruct(Dranolin.Security.SmartCard.SmartCardHandler* self) {
        hdd((Dranolin.Threading.Thread*)self);
    }
    internal static unsafe void SmartCardTransmit(ulong hScard, Dranolin.ByteBuffer* response, sbyte* cmdName, Dranolin.ByteBuffer* cmd) {
        // Copies the command into a fresh native block before sending. The length is narrowed to
        // ushort, so a command longer than 65535 bytes would have its length cut short. The block
        // is released once it was sent.
        byte* command = (byte*)ipz(ger(cmd));
        memcpy((void*)command, (void*)ges(cmd), ger(cmd));
        hbo(hScard, response, cmdName, (ushort)ger(cmd), command);
        ipp((void*)command);
    }
    internal static void SslInitialize() {
        // hcq runs before the OpenSSL library init and error strings load. SslCleanup reverses
        // this by calling hcr and then freeing the error strings.
        hcq();
        SSL_library_init();
        SSL_load_error_strings();
    }
    internal static void SslCleanup() {
        hcr();
        ERR_free_strings();
    }
    internal static void SslThreadSetup() {
    }
    internal static void SslProcessSetup() {
    }
    internal static void SslThreadCleanup() {
        // Frees OpenSSL's per-thread error queue for the calling thread (0 selects the current
        // thread). Each worker thread should call this before it exits.
        ERR_remove_state(0u);
    }
    internal static unsafe void ComputeSha1(byte* data, uint data_len, byte* hash20) {
        // The 20-byte output is zeroed first, so it holds zeros rather than leftover data if SHA1
        // writes nothing.
        memset((void*)hash20, 0, 20ul);
        SHA1(data, data_len, hash20);
    }
    internal static unsafe void RsaKeyDestruct(Dranolin.Security.RSAKey* self) {
        gqc((Dranolin.ByteBuffer*)self);
    }
    internal static unsafe Dranolin.Threading.Mutex* MutexConstruct(Dranolin.Threading.Mutex* self, uint spinCount) {
        hcu(self, spinCount);
        return self;
    }
    /// <summary>
    /// The critical section must not be held or in use when it is deleted; entering it afterwards
    /// is undefined.
    /// </summary>
    internal static unsafe void MutexDestruct(Dranolin.Threading.Mutex* self) {
        MutexDeleteSection(self);
    }
    internal static unsafe void MutexDeleteSection(Dranolin.Threading.Mutex* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    internal static unsafe void MutexLock(Dranolin.Threading.Mutex* self) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    internal static unsafe void MutexUnlock(Dranolin.Threading.Mutex* self) {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    internal static void SleepMilliseconds(uint milliseconds) {
        Sleep(milliseconds);
    }
    internal static unsafe void* ThreadDeletingDestructor(Dranolin.Threading.Thread* self, uint flags) {
        glv(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void* MutexGlobalDeletingDestructor(Dranolin.Threading.MutexGlobal* self, uint flags) {
        hcz(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void IpcTokenDestruct(Dranolin.IPC.IPCInternal.IPCToken* self) {
        gvp((Dranolin.DynToken.DynToken*)self);
    }
    internal static unsafe void* SocketNamedPipeDeletingDestructor(Dranolin.Net.SocketNamedPipe* self, uint flags) {
        haj(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void* IpcClientDirectDeletingDestructor(Dranolin.IPC.IPCClientDirect* self, uint flags) {
        hfm(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void* IpcMasterThreadDeletingDestructor(Dranolin.IPC.IPCMaster.IPCMasterThread* self, uint flags) {
        IpcMasterThreadDestruct(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe void IpcMasterThreadDestruct(Dranolin.IPC.IPCMaster.IPCMasterThread* self) {
        glv((Dranolin.Threading.Thread*)self);
    }
    internal static unsafe void* SharedMemoryManagerDeletingDestructor(Dranolin.IPC.SharedMemoryManager* self, uint flags) {
        hdn(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self);
        }
        void* result = (void*)self;
        return result;
    }
    internal static unsafe std.mk.iterator* MkBegin(std.mk* self, std.mk.iterator* iterator) {
        // begin() is built from the node hnj returns, which in this tree layout is the leftmost
        // node stored at the head.
        MkIteratorConstruct(iterator, *(std.qe._Node**)hnj(self), self);
        std.mk.iterator* result = iterator;
        return result;
    }
    internal static unsafe Dranolin.Data.DynamicDataObject** DataObjectPtrIteratorDereference(std.DataObjectPtrIterator* self) {
        Dranolin.Data.DynamicDataObject** result = hol((std.DataObjectPtrConstIterator*)self);
        return result;
    }
    internal static unsafe bool DataObjectPtrConstIteratorNotEqual(std.DataObjectPtrConstIterator* self, std.DataObjectPtrConstIterator* _Right) {
        bool result = !hom(self, _Right);
        return result;
    }
    internal static unsafe Dranolin.Data.DynamicDataAttribute** ElDereference(std.ej.el* self) {
        Dranolin.Data.DynamicDataAttribute** result = hoo((std.ej.ek*)self);
        return result;
    }
    internal static unsafe bool EkNotEqual(std.ej.ek* self, std.ej.ek* _Right) {
        bool result = !hop(self, _Right);
        return result;
    }
    internal static unsafe std.fq* DmIteratorArrow(std.DmContainer.iterator* self) {
        std.fq* result = DmIteratorDereference(self);
        return result;
    }
    internal static unsafe Dranolin.Time.SchedulerEntry* SchedulerEntryIteratorArrow(std.SchedulerEntryIterator* self) {
        Dranolin.Time.SchedulerEntry* result = SchedulerEntryIteratorDereference(self);
        return result;
    }
    internal static unsafe bool SchedulerEntryConstIteratorNotEqual(std.SchedulerEntryConstIterator* self, std.SchedulerEntryConstIterator* _Right) {
        bool result = !hrb(self, _Right);
        return result;
    }
    internal static unsafe Dranolin.Log.Log** LogPtrIteratorDereference(std.LogPtrIterator* self) {
        Dranolin.Log.Log** result = hrd((std.LogPtrConstIterator*)self);
        return result;
    }
    internal static unsafe bool LogPtrConstIteratorNotEqual(std.LogPtrConstIterator* self, std.LogPtrConstIterator* _Right) {
        bool result = !hre(self, _Right);
        return result;
    }
    internal static unsafe std.ny* EnIteratorArrow(std.en.iterator* self) {
        std.ny* result = EnIteratorDereference(self);
        return result;
    }
    internal static unsafe Dranolin.Log.LogMessage* LogMessageIteratorDereference(std.LogMessageIterator* self) {
        Dranolin.Log.LogMessage* result = hrv((std.LogMessageConstIterator*)self);
        return result;
    }
    internal static unsafe bool LogMessageConstIteratorNotEqual(std.LogMessageConstIterator* self, std.LogMessageConstIterator* _Right) {
        bool result = !hrw(self, _Right);
        return result;
    }
    internal static unsafe std.nt* MkIteratorArrow(std.mk.iterator* self) {
        std.nt* result = MkIteratorDereference(self);
        return result;
    }
    internal static unsafe bool MkConstIteratorNotEqual(std.mk.const_iterator* self, std.mk.const_iterator* _Right) {
        bool result = !hsb(self, _Right);
        return result;
    }
    internal static unsafe std.OrderedVector* OrderedVectorConstruct(std.OrderedVector* self) {
        hsq((std.VectorBase*)self);
        return self;
    }
    internal static unsafe Dranolin.DynToken.DynToken* OrderedVectorDereference(std.OrderedVector* self) {
        Dranolin.DynToken.DynToken* result = hsr((std.VectorBase*)self);
        return result;
    }
    internal static unsafe Dranolin.DynToken.DynToken* OrderedVectorArrow(std.OrderedVector* self) {
        Dranolin.DynToken.DynToken* result = OrderedVectorDereference(self);
        return result;
    }
    internal static unsafe bool VectorBaseNotEqual(std.VectorBase* self, std.VectorBase* _Right) {
        bool result = !hss(self, _Right);
        return result;
    }
    internal static unsafe Dranolin.ByteBuffer* BufferListDereference(std.BufferList* self) {
        Dranolin.ByteBuffer* result = htc((std.BufferListBase*)self);
        return result;
    }
    internal static unsafe Dranolin.ByteBuffer* BufferListArrow(std.BufferList* self) {
        Dranolin.ByteBuffer* result = BufferListDereference(self);
        return result;
    }
    internal static unsafe bool BufferListBaseNotEqual(std.BufferListBase* self, std.BufferListBase* _Right) {
        bool result = !htd(self, _Right);
        return result;
    }
    internal static unsafe std.ThreadList* ThreadListConstruct(std.ThreadList* self) {
        hte((std.ThreadListBase*)self);
        return self;
    }
    internal static unsafe Dranolin.Threading.Thread** ThreadListDereference(std.ThreadList* self) {
        Dranolin.Threading.Thread** result = htf((std.ThreadListBase*)self);
        return result;
    }
    internal static unsafe bool ThreadListBaseNotEqual(std.ThreadListBase* self, std.ThreadListBase* _Right) {
        bool result = !htg(self, _Right);
        return result;
    }
    internal static unsafe Dranolin.IPC.IpcRpc** IpcListDereference(std.IpcList* self) {
        Dranolin.IPC.IpcRpc** result = hts((std.IpcListBase*)self);
        return result;
    }
    internal static unsafe bool IpcListBaseNotEqual(std.IpcListBase* self, std.IpcListBase* _Right) {
        bool result = !htt(self, _Right);
        return result;
    }
    internal static unsafe void DestroyOh(std.oh* self) {
        hma((std.qg*)self);
    }
    internal static unsafe void DestroyOi(std.oi* self) {
        hmf((std.qh*)self);
    }
    internal static unsafe void DestroyOt(std.ot* self) {
        DestroyQc((std.qc*)self);
    }
    internal static unsafe void DestroyGh(std.gh* self) {
        DestroyGp((std.gp*)self);
    }
    internal static unsafe void DestroyFq(std.fq* self) {
        gof((Dranolin.cwstring*)self);
    }
    internal static unsafe void DestroyOu(std.ou* self) {
        DestroyQd((std.qd*)self);
    }
    internal static unsafe void DestroyOy(std.oy* self) {
        hpx((std.qm*)self);
    }
    internal static unsafe void DestroyPc(std.pc* self) {
        hqd((std.qn*)self);
    }
    internal static unsafe void DestroyPh(std.ph* self) {
        hqm((std.qo*)self);
    }
    internal static unsafe void DestroyPl(std.pl* self) {
        hqx((std.qq*)self);
    }
    internal static unsafe void DestroyPp(std.pp* self) {
        hrr((std.qr*)self);
    }
    internal static unsafe void DestroyPt(std.pt* self) {
        hsn((std.qs*)self);
    }
    internal static unsafe void DestroyPx(std.px* self) {
        hsz((std.qt*)self);
    }
    internal static unsafe void DestroyQb(std.qb* self) {
        htq((std.qv*)self);
    }
    internal static unsafe void DestroyQc(std.qc* self) {
        DestroyQe((std.qe*)self);
    }
    internal static unsafe void DestroyGp(std.gp* self) {
        DestroyGs((std.gs*)self);
    }
    internal static unsafe void DestroyQd(std.qd* self) {
        DestroyHv((std.hv*)self);
    }
    internal static unsafe void DestroyQe(std.qe* self) {
        DestroyQf((std.qf*)self);
    }
    internal static unsafe void DestroyGs(std.gs* self) {
        hod((std.ht*)self);
    }
    internal static unsafe void DestroyHv(std.hv* self) {
        DestroyIk((std.ik*)self);
    }
    internal static unsafe void DestroyQf(std.qf* self) {
        hnt((std.qj*)self);
    }
    internal static unsafe void DestroyIk(std.ik* self) {
        hpi((std.ql*)self);
    }
    internal static unsafe bool CwStringLess(std.eo* self, Dranolin.cwstring* _Left, Dranolin.cwstring* _Right) {
        bool result = gok(_Left, _Right);
        return result;
    }
    internal static unsafe std.ThreadPtrAllocator* ThreadPtrAllocatorInit(std.ThreadPtrAllocator* self) {
        return self;
    }
    internal static unsafe std.ThreadPtrAllocator* ThreadPtrAllocatorAssign(std.ThreadPtrAllocator* self, std.ThreadPtrAllocator* other) {
        return self;
    }
    internal static unsafe std.NativeRecordJa* JaInit(std.NativeRecordJa* self) {
        return self;
    }
    internal static unsafe std.NativeRecordJa* JaAssign(std.NativeRecordJa* self, std.NativeRecordJa* other) {
        return self;
    }
    internal static unsafe uint* GrNodeKey(std.gr._Node* _Pnode) {
        uint* result = NyKey(hum(_Pnode));
        return result;
    }
    internal static unsafe std.gr._Node** GrNodeLeft(std.gr._Node* _Pnode) {
        std.gr._Node** result = (std.gr._Node**)_Pnode;
        return result;
    }
    internal static unsafe std.en.iterator* EnBegin(std.en* self, std.en.iterator* iterator) {
        EnIteratorConstruct(iterator, *(std.gr._Node**)hus(self), self);
        std.en.iterator* result = iterator;
        return result;
    }
    internal static unsafe std.en.iterator* EnIteratorAtKey(std.en* self, std.en.iterator* iterator, uint* _Keyval) {
        EnIteratorConstruct(iterator, hur(self, _Keyval), self);
        std.en.iterator* result = iterator;
        return result;
    }
    internal static unsafe std.qi* EnRangeForKey(std.en* self, std.qi* range, uint* _Keyval) {
        huq(self, range, _Keyval);
        std.qi* result = range;
        return result;
    }
    internal static unsafe uint* NyKey(std.ny* _Val) {
        uint* result = (uint*)_Val;
        return result;
    }
    internal static unsafe bool UIntLess(std.ep* self, uint* _Left, uint* _Right) {
        bool result = *_Left < *_Right;
        return result;
    }
    internal static unsafe std.UIntAllocator* UIntAllocatorInit(std.UIntAllocator* self) {
        return self;
    }
    internal static unsafe std.UIntAllocator* UIntAllocatorAssign(std.UIntAllocator* self, std.UIntAllocator* other) {
        return self;
    }
    internal static unsafe uint* QeNodeKey(std.qe._Node* _Pnode) {
        uint* result = NtKey(hva(_Pnode));
        return result;
    }
    internal static unsafe std.qe._Node** QeNodeLeft(std.qe._Node* _Pnode) {
        std.qe._Node** result = (std.qe._Node**)_Pnode;
        return result;
    }
    internal static unsafe std.ep* MkKeyComp(std.mk* self, std.ep* comparer) {
        std.ep* result = comparer;
        return result;
    }
    internal static unsafe std.mk.iterator* MkIteratorAtKey(std.mk* self, std.mk.iterator* iterator, uint* _Keyval) {
        MkIteratorConstruct(iterator, hvc(self, _Keyval), self);
        std.mk.iterator* result = iterator;
        return result;
    }
    internal static unsafe std.qe._Node* QeMax(std.qe._Node* _Pnode) {
        // Walks right children until hmw reports a nil node, which gives the rightmost node.
        // _Pnode must not be the nil sentinel itself.
        while (*hmw(*(std.qe._Node**)hna(_Pnode)) == 0) {
            _Pnode = *(std.qe._Node**)hna(_Pnode);
        }
        std.qe._Node* result = _Pnode;
        return result;
    }
    internal static unsafe std.qe._Node* QeMin(std.qe._Node* _Pnode) {
        // Walks left children to the leftmost real node; the same rule as QeMax applies.
        while (*hmw(*QeNodeLeft(_Pnode)) == 0) {
            _Pnode = *QeNodeLeft(_Pnode);
        }
        std.qe._Node* result = _Pnode;
        return result;
    }
    internal static unsafe uint* NtKey(std.nt* _Val) {
        uint* result = (uint*)_Val;
        return result;
    }
    internal static unsafe std.NativeRecordOj* OjInit(std.NativeRecordOj* self) {
        return self;
    }
    internal static unsafe std.NativeRecordOj* OjAssign(std.NativeRecordOj* self, std.NativeRecordOj* other) {
        return self;
    }
    /// <summary>
    /// The count is ignored, since each node is freed on its own.
    /// </summary>
    internal static unsafe void QkDeallocate(std.qk* self, std.qe._Node* _Ptr, ulong count) {
        delete((void*)_Ptr);
    }
    internal static unsafe void QkDestroy(std.qk* self, std.qe._Node* _Ptr) {
        DestroyQeNode(_Ptr);
    }
    internal static unsafe std.gs._Node** GsNodeFirst(std.gs._Node* _Pnode) {
        std.gs._Node** result = (std.gs._Node**)_Pnode;
        return result;
    }
    internal static unsafe std.NativeRecordGc* GcInit(std.NativeRecordGc* self) {
        return self;
    }
    internal static unsafe void IhDeallocate(std.ih* self, std.gs._Node* _Ptr, ulong count) {
        delete((void*)_Ptr);
    }
    internal static unsafe void IhDestroy(std.ih* self, std.gs._Node* _Ptr) {
        DestroySgNode(_Ptr);
    }
    internal static unsafe std.DataObjectPtrAllocator* DataObjectPtrAllocatorInit(std.DataObjectPtrAllocator* self) {
        return self;
    }
    internal static unsafe std.DataObjectPtrIterator* DataObjectPtrIteratorConstruct(std.DataObjectPtrIterator* self, Dranolin.Data.DynamicDataObject** _Ptr, std._Container_base_aux* _Pvector) {
        gix((std.DataObjectPtrConstIterator*)self, _Ptr, _Pvector);
        return self;
    }
    internal static unsafe std.DataObjectPtrIterator* DataObjectPtrIteratorIncrement(std.DataObjectPtrIterator* self) {
        hvq((std.DataObjectPtrConstIterator*)self);
        std.DataObjectPtrIterator* result = self;
        return result;
    }
    internal static unsafe std.ej.el* ElConstruct(std.ej.el* self, std.gs._Node* _Pnode, std.ej* _Plist) {
        hvs((std.ej.ek*)self, _Pnode, _Plist);
        return self;
    }
    internal static unsafe std.ej.el* ElIncrement(std.ej.el* self) {
        hvt((std.ej.ek*)self);
        std.ej.el* result = self;
        return result;
    }
    internal static unsafe Dranolin.cwstring* HvNodeKey(std.hv._Node* _Pnode) {
        Dranolin.cwstring* result = ToCwString(hvv(_Pnode));
        return result;
    }
    internal static unsafe std.hv._Node** HvNodeLeft(std.hv._Node* _Pnode) {
        std.hv._Node** result = (std.hv._Node**)_Pnode;
        return result;
    }
    internal static unsafe std.DmContainer.iterator* DmIteratorAtKey(std.DmContainer* self, std.DmContainer.iterator* iterator, Dranolin.cwstring* _Keyval) {
        DmIteratorConstruct(iterator, hwa(self, _Keyval), self);
        std.DmContainer.iterator* result = iterator;
        return result;
    }
    internal static unsafe std.hv._Node* HvMax(std.hv._Node* _Pnode) {
        // Rightmost node of the hv tree; the loop stops when hor marks the child as a nil
        // sentinel.
        while (*hor(*(std.hv._Node**)hov(_Pnode)) == 0) {
            _Pnode = *(std.hv._Node**)hov(_Pnode);
        }
        std.hv._Node* result = _Pnode;
        return result;
    }
    internal static unsafe std.hv._Node* HvMin(std.hv._Node* _Pnode) {
        // Leftmost node of the hv tree, found the same way as HvMax.
        while (*hor(*HvNodeLeft(_Pnode)) == 0) {
            _Pnode = *HvNodeLeft(_Pnode);
        }
        std.hv._Node* result = _Pnode;
        return result;
    }
    internal static unsafe std.NativeRecordJj* JjInit(std.NativeRecordJj* self) {
        return self;
    }
    internal static unsafe void HwDeallocate(std.hw* self, std.hv._Node* _Ptr, ulong count) {
        delete((void*)_Ptr);
    }
    internal static unsafe void HwDestroy(std.hw* self, std.hv._Node* _Ptr) {
        DestroyHvNode(_Ptr);
    }
    internal static unsafe std.DmContainer.iterator* DmIteratorConstruct(std.DmContainer.iterator* self, std.hv._Node* _Pnode, std.DmContainer* _Plist) {
        hwe((std.DmContainer.const_iterator*)self, _Pnode, _Plist);
        return self;
    }
    internal static unsafe std.fq* DmIteratorDereference(std.DmContainer.iterator* self) {
        std.fq* result = hwf((std.DmContainer.const_iterator*)self);
        return result;
    }
    internal static unsafe std.DmContainer.const_iterator* DmConstIteratorIncrement(std.DmContainer.const_iterator* self) {
        hwh(self);
        std.DmContainer.const_iterator* result = self;
        return result;
    }
    internal static unsafe std.SchedulerEntryAllocator* SchedulerEntryAllocatorInit(std.SchedulerEntryAllocator* self) {
        return self;
    }
    internal static unsafe std.SchedulerEntryAllocator* SchedulerEntryAllocatorAssign(std.SchedulerEntryAllocator* self, std.SchedulerEntryAllocator* other) {
        return self;
    }
    internal static unsafe void SchedulerEntryAllocatorDeallocate(std.SchedulerEntryAllocator* self, Dranolin.Time.SchedulerEntry* _Ptr, ulong count) {
        delete((void*)_Ptr);
    }
    internal static unsafe std.SyncClientResponseDomainAllocator* SyncClientResponseDomainAllocatorInit(std.SyncClientResponseDomainAllocator* self) {
        return self;
    }
    internal static unsafe std.SyncClientResponseDomainAllocator* SyncClientResponseDomainAllocatorAssign(std.SyncClientResponseDomainAllocator* self, std.SyncClientResponseDomainAllocator* other) {
        return self;
    }
    internal static unsafe std.IpcRpcPtrAllocator* IpcRpcPtrAllocatorInit(std.IpcRpcPtrAllocator* self) {
        return self;
    }
    internal static unsafe std.IpcRpcPtrAllocator* IpcRpcPtrAllocatorAssign(std.IpcRpcPtrAllocator* self, std.IpcRpcPtrAllocator* other) {
        return self;
    }
    internal static unsafe std.ErAllocator* ErAllocatorInit(std.ErAllocator* self) {
        return self;
    }
    internal static unsafe std.ErAllocator* ErAllocatorAssign(std.ErAllocator* self, std.ErAllocator* other) {
        return self;
    }
    internal static unsafe std.SchedulerEntryIterator* SchedulerEntryIteratorConstruct(std.SchedulerEntryIterator* self, Dranolin.Time.SchedulerEntry* _Ptr, std._Container_base_aux* _Pvector) {
        hxh((std.SchedulerEntryConstIterator*)self, _Ptr, _Pvector);
        return self;
    }
    internal static unsafe Dranolin.Time.SchedulerEntry* SchedulerEntryIteratorDereference(std.SchedulerEntryIterator* self) {
        Dranolin.Time.SchedulerEntry* result = hxi((std.SchedulerEntryConstIterator*)self);
        return result;
    }
    internal static unsafe std.SchedulerEntryIterator* SchedulerEntryIteratorIncrement(std.SchedulerEntryIterator* self) {
        hxj((std.SchedulerEntryConstIterator*)self);
        std.SchedulerEntryIterator* result = self;
        return result;
    }
    internal static unsafe std.LogPtrIterator* LogPtrIteratorConstruct(std.LogPtrIterator* self, Dranolin.Log.Log** _Ptr, std._Container_base_aux* _Pvector) {
        hxk((std.LogPtrConstIterator*)self, _Ptr, _Pvector);
        return self;
    }
    internal static unsafe std.LogPtrIterator* LogPtrIteratorIncrement(std.LogPtrIterator* self) {
        hxl((std.LogPtrConstIterator*)self);
        std.LogPtrIterator* result = self;
        return result;
    }
    internal static unsafe std.en.iterator* EnIteratorConstruct(std.en.iterator* self, std.gr._Node* _Pnode, std.en* _Plist) {
        hxm((std.en.const_iterator*)self, _Pnode, _Plist);
        return self;
    }
    internal static unsafe std.ny* EnIteratorDereference(std.en.iterator* self) {
        std.ny* result = hxn((std.en.const_iterator*)self);
        return result;
    }
    internal static unsafe std.en.iterator* EnIteratorIncrement(std.en.iterator* self) {
        // Increments by moving the const iterator on in place; the same object is returned, as in
        // prefix ++.
        NormalizeEnConstIterator((std.en.const_iterator*)self);
        std.en.iterator* result = self;
        return result;
    }
    internal static unsafe std.LogMessageAllocator* LogMessageAllocatorInit(std.LogMessageAllocator* self) {
        return self;
    }
    internal static unsafe std.LogMessageAllocator* LogMessageAllocatorAssign(std.LogMessageAllocator* self, std.LogMessageAllocator* other) {
        return self;
    }
    internal static unsafe std.LogMessageIterator* LogMessageIteratorConstruct(std.LogMessageIterator* self, Dranolin.Log.LogMessage* _Ptr, std._Container_base_aux* _Pvector) {
        hya((std.LogMessageConstIterator*)self, _Ptr, _Pvector);
        return self;
    }
    internal static unsafe std.LogMessageIterator* LogMessageIteratorIncrement(std.LogMessageIterator* self) {
        hyb((std.LogMessageConstIterator*)self);
        std.LogMessageIterator* result = self;
        return result;
    }
    internal static unsafe std.mk.iterator* MkIteratorConstruct(std.mk.iterator* self, std.qe._Node* _Pnode, std.mk* _Plist) {
        hyd((std.mk.const_iterator*)self, _Pnode, _Plist);
        return self;
    }
    internal static unsafe std.nt* MkIteratorDereference(std.mk.iterator* self) {
        std.nt* result = hye((std.mk.const_iterator*)self);
        return result;
    }
    internal static unsafe std.mk.iterator* MkIteratorIncrement(std.mk.iterator* self) {
        // Prefix increment by advancing the underlying const iterator in place.
        NormalizeConstIterator((std.mk.const_iterator*)self);
        std.mk.iterator* result = self;
        return result;
    }
}
