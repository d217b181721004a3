/*
 * Collects thin helpers used across the library. They fill in default arguments for the
 * dynamic-data attribute setters and destroy objects, freeing them when asked. They wrap Win32
 * service, socket, named-pipe, mutex and critical-section calls and set up OpenSSL with its
 * certificate callbacks. They also read vector, list and tree containers through raw 32-bit
 * fields: begin at +12, end at +16 and capacity end at +20, with counts taken as the byte span
 * divided by the element size. The cryptoLocks table is shared by CryptoLockCallback and
 * ShutdownCryptoLocks, and shutdown unregisters the callback before closing the table's handles.
 */
using System;
using System.Runtime.InteropServices;
using Dranolin;
using Dranolin.Data;
using Dranolin.Log;
using Dranolin.Net;
using Dranolin.Security;
using Dranolin.Security.SmartCard;
using Dranolin.Security.SmartCard.GlobalPlatform;
using Dranolin.Threading;
using Dranolin.Time;
using Dranolin.Win32;

internal partial class Module1
{
    /// <summary>
    /// Passes 1 as the trailing argument, the same value the other default-supplying wrappers pass;
    /// only SetUintAttributeZero passes 0 there.
    /// </summary>
    internal static unsafe void SetStringAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target, Dranolin.cwstring* defaultValue)
    {
        SetStringAttribute(self, attributeName, target, defaultValue, 1);
    }

    /// <summary>
    /// Walks a chain of objects looking for the first non-null field at +112, following the link at
    /// +96 from one object to the next. Example: self has 0 at +112 and points to P at +96, and P
    /// holds X at +112, so the result is X. It returns null when the chain ends before any such
    /// field is found. self itself must be non-null, because it is read before any check.
    /// </summary>
    internal static unsafe Dranolin.Data.DynamicDataObject* FindOwnerObject(Dranolin.Data.DynamicDataObject* self)
    {
        Dranolin.Data.DynamicDataObject* current;
        Dranolin.Data.DynamicDataObject* owner = null;
        current = self;
        while (owner == null)
        {
            // Fields are read as 32-bit values, so this layout matches 32-bit pointers.
            owner = (Dranolin.Data.DynamicDataObject*)*(int*)((nint)current + 112);
            if (owner != null)
            {
                break;
            }
            // A null link here ends the search with a null result.
            current = (Dranolin.Data.DynamicDataObject*)*(int*)((nint)current + 96);
            if (current == null)
            {
                break;
            }
        }
        return owner;
    }

    internal static unsafe void SetStringAttributeDefault(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target)
    {
        // The default is not supplied by the caller but read from the String attribute record
        // found by name, at 32 bytes into that record.
        SetStringAttribute(self, attributeName, target, (Dranolin.cwstring*)((nint)FindAttribute(self, attributeName, Dranolin.Data.DynamicDataAttribute.AttributeType.String) + 32), 1);
    }

    internal static unsafe void ResetStringAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, Dranolin.cwstring* target)
    {
        // Takes the default from the same record offset as SetStringAttributeDefault but passes it
        // to GetDynamicAttributeWithDefault instead of the setter, with no trailing flag.
        GetDynamicAttributeWithDefault(self, attributeName, target, (Dranolin.cwstring*)((nint)FindAttribute(self, attributeName, Dranolin.Data.DynamicDataAttribute.AttributeType.String) + 32));
    }

    internal static unsafe void SetUintAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, uint* target)
    {
        // The default is the 32-bit value 24 bytes into the Uint attribute record, reinterpreted
        // as unsigned.
        SetUintAttribute(self, attributeName, target, (uint)(*(int*)((nint)FindAttribute(self, attributeName, Dranolin.Data.DynamicDataAttribute.AttributeType.Uint) + 24)), 1);
    }

    internal static unsafe void SetUintAttributeZero(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, uint* target)
    {
        // Unlike the other uint wrappers, both the default and the trailing flag are 0.
        SetUintAttribute(self, attributeName, target, 0, 0);
    }

    internal static unsafe void SetUintAttributeWithDefault(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, uint* target, uint defaultValue)
    {
        SetUintAttribute(self, attributeName, target, defaultValue, 1);
    }

    internal static unsafe void SetListAttribute(Dranolin.Data.DynamicDataObject* self, Dranolin.cwstring* attributeName, std.ResourceHandle* target, std.ResourceHandle* defaultValue, sbyte* stringSeperator)
    {
        // The flag 1 goes before the separator, matching the argument order of the six-parameter
        // overload.
        SetListAttribute(self, attributeName, target, defaultValue, 1, stringSeperator);
    }

    /// <summary>
    /// Destroys the attribute's contents, then frees its memory only when bit 0 of flags is set, so
    /// flags 0 leaves the storage for its owner. The returned pointer is the original address even
    /// after it has been freed, so it must not be dereferenced when bit 0 was set.
    /// </summary>
    internal static unsafe void* ReleaseAttribute(Dranolin.Data.DynamicDataAttribute* self, uint flags)
    {
        DestroyAttribute(self);
        if ((flags & 1) != 0)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Same destroy-then-optionally-delete pattern as ReleaseAttribute: bit 0 of flags decides
    /// whether the memory itself is freed.
    /// </summary>
    internal static unsafe void* ReleaseDataObject(Dranolin.Data.DynamicDataObject* self, uint flags)
    {
        DestroyDataObject(self);
        if ((flags & 1) != 0)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    internal static unsafe Dranolin.Win32.CServiceController* InitializeServiceController(Dranolin.Win32.CServiceController* self, Dranolin.Win32.CServiceBase* serviceBase, Dranolin.Log.LogDispatcher* log)
    {
        // Constructs in place and returns the same pointer, so the call can be used where a
        // constructor result is expected.
        ConstructServiceController(self, serviceBase, log);
        return self;
    }

    internal static unsafe void RunServiceMain(uint dwArgc, sbyte** lpszArgv)
    {
        // The service-main entry receives no object, so it reaches the service through the shared
        // currentService field, which has to be set before the service control manager starts the
        // service.
        DispatchServiceMain(currentService, dwArgc, lpszArgv);
    }

    internal static unsafe uint HandleServiceControl(uint dwCtrlCode, uint dwEventType, void* lpEventData, void* lpContext)
    {
        // lpContext is forwarded unchanged, but the target object still comes from currentService
        // rather than from the context.
        return DispatchServiceHandler(currentService, dwCtrlCode, dwEventType, lpEventData, lpContext);
    }

    internal static unsafe void CloseServiceManager(Dranolin.Win32.CServiceControlManager* self)
    {
        // A zero handle in the first field means no manager was opened, so nothing is closed.
        if (*(int*)self != 0)
        {
            CloseServiceHandle(*(int*)self);
        }
    }

    internal static unsafe uint GetSocketPort(Dranolin.Net.Socket* self)
    {
        uint port;
        // Both branches read the same 16-bit field at +18, so the value at +12 does not change the
        // result.
        if (*(int*)((nint)self + 12) == 1)
        {
            // The port is stored in network byte order. Example: bytes 0x1F 0x90 give 8080 after
            // ntohs.
            port = ntohs(*(ushort*)((nint)self + 18));
        }
        else
        {
            port = ntohs(*(ushort*)((nint)self + 18));
        }
        return port;
    }

    internal static unsafe int CloseSocket(Dranolin.Net.Socket* self, uint socketHandle)
    {
        // self is not used. The result is closesocket's own value: 0 on success or SOCKET_ERROR on
        // failure.
        return closesocket(socketHandle);
    }

    internal static unsafe uint GetLastSocketError(Dranolin.Net.Socket* self)
    {
        // WSAGetLastError reports the last Winsock error of the calling thread, so it has to be
        // called on the same thread right after the failing call.
        return (uint)WSAGetLastError();
    }

    internal static unsafe int ControlSocket(Dranolin.Net.Socket* self, uint socketHandle, uint cmd, uint* argp)
    {
        // cmd is passed straight through; for example FIONBIO with a non-zero *argp switches the
        // socket to non-blocking mode.
        return ioctlsocket(socketHandle, (int)cmd, argp);
    }

    internal static unsafe void CloseNativeSocket(Dranolin.Net.SocketNative* self)
    {
        // The handle kept in the 32-bit field at +144 is closed through CloseSocket; the field
        // itself keeps its value.
        CloseSocket((Dranolin.Net.Socket*)self, (uint)(*(int*)((nint)self + 144)));
    }

    internal static unsafe void SetNativeSocketHandle(Dranolin.Net.SocketNative* self, uint socketHandle)
    {
        *(int*)((nint)self + 144) = (int)socketHandle;
    }

    internal static unsafe uint GetNativeSocketHandle(Dranolin.Net.SocketNative* self)
    {
        return (uint)(*(int*)((nint)self + 144));
    }

    /// <summary>
    /// Adds the low byte of each UTF-16 character in the string at +4, then keeps the low 16 bits
    /// of the two's-complement negation of that sum. Adding the result to the byte sum therefore
    /// gives 0 modulo 65536. An empty string yields 0.
    /// </summary>
    internal static unsafe uint ComputeChecksum(SIP2* self)
    {
        uint sum = 0;
        for (uint index = 0; index < GetStringLength((Dranolin.cwstring*)((nint)self + 4)); index++)
        {
            // Masking with 255 drops the high byte, so only the low 8 bits of each character count
            // toward the sum.
            sum = sum + (uint)(*(ushort*)GetCharAt((Dranolin.cwstring*)((nint)self + 4), index) & 255);
        }
        // Multiplying by uint.MaxValue wraps to -sum. Example: "AB" sums 65+66=131, becomes
        // 0xFFFFFF7D, and the mask below leaves 0xFF7D (65405).
        sum *= uint.MaxValue;
        sum &= 65535;
        return sum;
    }

    /// <summary>
    /// Like the other SSLSocketNoSSL members that follow, this takes its arguments and returns
    /// without reading or storing any of them.
    /// </summary>
    internal static unsafe void LoadCertificateFiles(Dranolin.Net.SSLSocketNoSSL* self, Dranolin.cwstring* certFile, Dranolin.cwstring* keyFile, Dranolin.cwstring* caFile, Dranolin.cwstring* caDir)
    {
    }

    internal static unsafe void SetPeerVerifyOptions(Dranolin.Net.SSLSocketNoSSL* self, uint sslPeerVerifyOptions)
    {
    }

    internal static unsafe void SetCertificateFilter(Dranolin.Net.SSLSocketNoSSL* self, Dranolin.cwstring* issuer, Dranolin.cwstring* subject, Dranolin.cwstring* notBefore, Dranolin.cwstring* notAfter, Dranolin.cwstring* extKeyUsageOIDs)
    {
    }

    internal static unsafe void ClearCertificateFilter(Dranolin.Net.SSLSocketNoSSL* self)
    {
    }

    internal static unsafe void SetHandshakeTimeout(Dranolin.Net.SSLSocketNoSSL* self, uint timeoutMilliseconds)
    {
    }

    /// <summary>
    /// Writes the printable form of an ASN.1 time into buf. The first byte is set to zero first, so
    /// a failed allocation or print leaves an empty string. buf must take up to 255 bytes from
    /// BIO_read and the terminating zero after them.
    /// </summary>
    internal static unsafe void FormatAsn1Time(asn1_string_st* tm, sbyte* buf)
    {
        *buf = 0;
        // A memory BIO collects the text printed by ASN1_TIME_print so it can be copied into buf.
        bio_st* bio = BIO_new(BIO_s_mem());
        if (bio != null)
        {
            if (ASN1_TIME_print(bio, tm) != 0)
            {
                int read = BIO_read(bio, buf, 255);
                if (read > 0)
                {
                    buf[read] = 0;
                }
            }
            // The BIO is freed whether or not printing succeeded; the early zero byte covers the
            // failure path.
            BIO_free(bio);
        }
    }

    /// <summary>
    /// As a verification callback this returns OpenSSL's own verdict for each certificate
    /// unchanged.
    /// </summary>
    internal static unsafe int KeepVerifyResult(int ok, x509_store_ctx_st* store)
    {
        return ok;
    }

    /// <summary>
    /// Runs the standard chain check and maps its result: 1 stays 1, while both 0 and negative
    /// error results become 0 and fail verification.
    /// </summary>
    internal static unsafe int AlwaysAcceptCertificate(x509_store_ctx_st* store, void* argument)
    {
        return X509_verify_cert(store) == 1 ? 1 : 0;
    }

    /// <summary>
    /// The SSL object lives at +300 and its context at +304. The byte at +308 marks whether this
    /// socket owns the context, and the context is freed only in that case, so a shared context
    /// survives.
    /// </summary>
    internal static unsafe void FreeSslResources(Dranolin.Net.SSLSocketOpenSSL* self)
    {
        SSL_clear(*(int*)((nint)self + 300));
        SSL_free(*(int*)((nint)self + 300));
        if (*(byte*)((nint)self + 308) != 0)
        {
            SSL_CTX_free(*(int*)((nint)self + 304));
        }
    }

    /// <summary>
    /// Same behaviour as FormatAsn1Time: buf starts empty, receives at most 255 printed bytes plus
    /// a terminating zero, and must hold 256 bytes.
    /// </summary>
    internal static unsafe void FormatCertificateTime(asn1_string_st* tm, sbyte* buf)
    {
        *buf = 0;
        bio_st* bio = BIO_new(BIO_s_mem());
        if (bio != null)
        {
            if (ASN1_TIME_print(bio, tm) != 0)
            {
                int read = BIO_read(bio, buf, 255);
                if (read > 0)
                {
                    buf[read] = 0;
                }
            }
            BIO_free(bio);
        }
    }

    /// <summary>
    /// Returns OpenSSL's per-certificate verdict unchanged, as KeepVerifyResult does.
    /// </summary>
    internal static unsafe int KeepCertificateResult(int ok, x509_store_ctx_st* store)
    {
        return ok;
    }

    /// <summary>
    /// Returns 1 only when X509_verify_cert returns 1; any other result becomes 0.
    /// </summary>
    internal static unsafe int AcceptCertificateCallback(x509_store_ctx_st* store, void* argument)
    {
        return X509_verify_cert(store) == 1 ? 1 : 0;
    }

    internal static unsafe void ClosePipe(Dranolin.Net.SocketNamedPipe* self)
    {
        // A zero handle at +144 means no pipe is open, so there is nothing to close.
        if (*(int*)((nint)self + 144) == 0)
        {
            return;
        }
        // When the byte at +168 is set, pending data is flushed before the disconnect, so the
        // client can read what was written before the server end drops the connection.
        if (*(byte*)((nint)self + 168) != 0)
        {
            FlushFileBuffers(*(int*)((nint)self + 144));
            DisconnectNamedPipe(*(int*)((nint)self + 144));
        }
        CloseHandle(*(int*)((nint)self + 144));
    }

    internal static unsafe void ConfigurePipe(Dranolin.Net.SocketNamedPipe* self, uint port)
    {
    }

    /// <summary>
    /// Checks readerName against the names stored at +92; the int at +116 selects how a match is
    /// read. With 0 the list allows: a listed name gives 1 and anything else gives 0. With any
    /// other value the answers are swapped. Example: list {"R1"} with mode 0 gives 1 for "R1" and 0
    /// for "R2", and mode 1 reverses both. An empty list gives 0 for every name in mode 0 and 1 in
    /// the other mode.
    /// </summary>
    internal static unsafe byte HasReader(Dranolin.Security.SmartCard.SmartCardHandler._SmartCardHandler* self, Dranolin.cwstring* readerName)
    {
        for (uint index = 0; index < GetStringListCount((std.ResourceHandle*)((nint)self + 92)); index++)
        {
            // A CompareStrings result of 0 counts as a match, and the first match decides the
            // answer.
            if (CompareStrings(readerName, GetStringAt((std.ResourceHandle*)((nint)self + 92), index), 1, 1) == 0)
            {
                byte listed;
                if (*(int*)((nint)self + 116) == 0)
                {
                    listed = 1;
                }
                else
                {
                    listed = 0;
                }
                return listed;
            }
        }
        byte unlisted;
        if (*(int*)((nint)self + 116) == 0)
        {
            unlisted = 0;
        }
        else
        {
            unlisted = 1;
        }
        return unlisted;
    }

    internal static unsafe void ClearSmartCardList(std.SmartCardList* self)
    {
        // The card list is cleared through the tree routine, so it is laid out as that tree
        // container.
        ClearTree((std.DiContainer*)self);
    }

    internal static unsafe void StopSmartCardThread(Dranolin.Security.SmartCard.SmartCardHandler* self)
    {
        // The handler is cast to Thread with no offset, so its thread part starts at the beginning
        // of the object.
        StopThread((Dranolin.Threading.Thread*)self);
    }

    /// <summary>
    /// Copies the command bytes into a new allocation and hands that copy, with its length, to the
    /// overload that takes a raw buffer.
    /// </summary>
    internal static unsafe void TransmitCommand(uint hScard, Dranolin.ByteBuffer* response, sbyte* cmdName, Dranolin.ByteBuffer* cmd)
    {
        byte* buffer = (byte*)AllocateMemory(GetBufferLength(cmd));
        memcpy(buffer, GetBufferData(cmd), GetBufferLength(cmd));
        // The length is narrowed to 16 bits, so a command longer than 65535 bytes wraps. Example:
        // 70000 becomes 4464.
        TransmitCommand(hScard, response, cmdName, (ushort)GetBufferLength(cmd), buffer);
    }

    internal static unsafe void ClearPendingCommands(std.CommandList* self)
    {
        ClearEntryList((std.EntryList*)self);
    }

    internal static unsafe void CloseSecureChannel(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService* self)
    {
        // The channel pointer is stored in the 32-bit field at +4; null means no channel is open.
        Dranolin.Security.SmartCard.GlobalPlatform.GPSecureChannel* channel = (Dranolin.Security.SmartCard.GlobalPlatform.GPSecureChannel*)*(int*)((nint)self + 4);
        void* released;
        if (channel != null)
        {
            // Flags 1 destroys the channel and frees its memory.
            released = ReleaseSecureChannel(channel, 1);
        }
        else
        {
            released = null;
        }
    }

    internal static unsafe void* ReleaseSecureChannel(Dranolin.Security.SmartCard.GlobalPlatform.GPSecureChannel* self, uint flags)
    {
        // Same destroy-then-optionally-delete pattern as ReleaseAttribute, with bit 0 of flags
        // selecting the free.
        DestroySecureChannel(self);
        if ((flags & 1) != 0)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// CPLC starts with a ByteBuffer, so clearing that buffer initialises it; the issuer-domain,
    /// application and load-file helpers below work the same way through their own ByteBuffer.
    /// </summary>
    internal static unsafe Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* InitializeCplc(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* self)
    {
        ClearByteBuffer((Dranolin.ByteBuffer*)self);
        return self;
    }

    internal static unsafe void ReleaseCplc(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* self)
    {
        ReleaseByteBuffer((Dranolin.ByteBuffer*)self);
    }

    internal static unsafe Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* AssignCplc(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* self, Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.CPLC* _Right)
    {
        // Assignment copies only the ByteBuffer part and returns self so assignments can be
        // chained.
        AssignByteBuffer((Dranolin.ByteBuffer*)self, (Dranolin.ByteBuffer*)_Right);
        return self;
    }

    internal static unsafe Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.IssuerSecurityDomain* InitializeIssuerDomain(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.IssuerSecurityDomain* self)
    {
        ClearByteBuffer((Dranolin.ByteBuffer*)self);
        return self;
    }

    internal static unsafe void ReleaseIssuerDomain(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.IssuerSecurityDomain* self)
    {
        ReleaseByteBuffer((Dranolin.ByteBuffer*)self);
    }

    internal static unsafe Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.Application* InitializeApplication(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.Application* self)
    {
        ClearByteBuffer((Dranolin.ByteBuffer*)self);
        return self;
    }

    internal static unsafe void ReleaseApplication(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.Application* self)
    {
        ReleaseByteBuffer((Dranolin.ByteBuffer*)self);
    }

    internal static unsafe Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.ExecutableLoadFile* InitializeLoadFile(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.ExecutableLoadFile* self)
    {
        ClearByteBuffer((Dranolin.ByteBuffer*)self);
        return self;
    }

    internal static unsafe void ReleaseLoadFile(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService.ExecutableLoadFile* self)
    {
        ReleaseByteBuffer((Dranolin.ByteBuffer*)self);
    }

    internal static unsafe void ResetService(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService* self)
    {
    }

    internal static unsafe void InstallCapFile(Dranolin.Security.SmartCard.GlobalPlatform.GlobalPlatformService* self, Dranolin.Security.SmartCard.GlobalPlatform.CAPFile* capFile, byte includeDebug)
    {
        // The fourth argument comes from the service's 32-bit field at +8 rather than from the
        // caller.
        InstallCapFile(self, capFile, includeDebug, *(int*)((nint)self + 8));
    }

    internal static void InitializeSslLibrary()
    {
        // The lock setup runs before SSL_library_init, so the locking callback can be in place
        // before the library is in use on several threads.
        InitializeCryptoLocks();
        SSL_library_init();
        SSL_load_error_strings();
    }

    internal static void ShutdownSslLibrary()
    {
        // Shutdown reverses the setup: locks are removed first, then the error strings loaded at
        // startup are freed.
        ShutdownCryptoLocks();
        ERR_free_strings();
    }

    internal static void PlaceholderStartup()
    {
    }

    internal static void PlaceholderShutdown()
    {
    }

    internal static void RemoveSslErrorState()
    {
        // Argument 0 means the calling thread, so this frees only that thread's error queue and
        // must run on each thread that used OpenSSL.
        ERR_remove_state(0);
    }

    internal static unsafe void ComputeSha1(byte* data, uint data_len, byte* hash20)
    {
        // hash20 must hold 20 bytes. They are zeroed before hashing and then overwritten with the
        // digest; a data_len of 0 hashes empty input.
        memset(hash20, 0, 20);
        SHA1(data, data_len, hash20);
    }

    internal static unsafe void ReleaseRsaKey(Dranolin.Security.RSAKey* self)
    {
        // The key begins with a ByteBuffer, and releasing that buffer releases the key data.
        ReleaseByteBuffer((Dranolin.ByteBuffer*)self);
    }

    internal static unsafe void ShutdownCryptoLocks()
    {
        // The callback is unregistered first, so no thread can wait on a handle after it has been
        // closed below.
        CRYPTO_set_locking_callback(null);
        for (int index = 0; index < CRYPTO_num_locks(); index++)
        {
            // Each of the CRYPTO_num_locks() slots is a 4-byte handle. Example: slot 3 is at byte
            // offset 12.
            CloseHandle(*(int*)((nint)cryptoLocks + index * 4));
        }
        CRYPTO_free((void*)cryptoLocks);
    }

    /// <summary>
    /// OpenSSL calls this with bit 1 of mode set to lock and clear to unlock, and type selects
    /// which slot of cryptoLocks to use.
    /// </summary>
    internal static unsafe void CryptoLockCallback(int mode, int type, sbyte* file, int line)
    {
        if ((mode & 1) != 0)
        {
            // uint.MaxValue is INFINITE, so the caller blocks until the mutex for this lock type
            // is free.
            WaitForSingleObject(*(int*)((nint)cryptoLocks + type * 4), uint.MaxValue);
        }
        else
        {
            // ReleaseMutex has to run on the thread that acquired the mutex, which matches
            // OpenSSL's lock/unlock pairing.
            ReleaseMutex(*(int*)((nint)cryptoLocks + type * 4));
        }
    }

    internal static unsafe Dranolin.Threading.Mutex* InitializeMutexSpin(Dranolin.Threading.Mutex* self, uint spinCount)
    {
        // Initialises in place and returns self so the call can stand in for a constructor.
        InitializeMutex(self, spinCount);
        return self;
    }

    internal static unsafe void DisposeMutex(Dranolin.Threading.Mutex* self)
    {
        DeleteMutex(self);
    }

    /// <summary>
    /// The critical section occupies the start of the Mutex, and the spin count is saved at +24
    /// after it. A count of 0 uses the plain initialiser; any other value sets that spin count.
    /// </summary>
    internal static unsafe void InitializeMutex(Dranolin.Threading.Mutex* self, uint spinCount)
    {
        *(int*)((nint)self + 24) = (int)spinCount;
        if (spinCount == 0)
        {
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)self);
        }
        else
        {
            InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)self, spinCount);
        }
    }

    internal static unsafe void DeleteMutex(Dranolin.Threading.Mutex* self)
    {
        // After this, EnterMutex and LeaveMutex must not be called on the object until it is
        // initialised again.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void EnterMutex(Dranolin.Threading.Mutex* self)
    {
        // Critical sections are re-entrant, so the same thread may enter again, but every entry
        // needs its own LeaveMutex.
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void LeaveMutex(Dranolin.Threading.Mutex* self)
    {
        // Must be called by the thread that entered; it balances one EnterMutex.
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe void CloseGlobalMutex(Dranolin.Threading.MutexGlobal* self)
    {
        // The handle at offset 0 is closed before the memory pointed to at +4 is released with
        // free.
        CloseHandle(*(int*)self);
        free(*(int*)((nint)self + 4));
    }

    internal static void SleepThread(uint milliseconds)
    {
        // A value of 0 gives up the rest of the current time slice instead of pausing.
        Sleep(milliseconds);
    }

    internal static unsafe uint GetThreadCount(Dranolin.Threading.ThreadContainer* self, uint depth)
    {
        // depth is ignored; the count is the number of 4-byte thread pointers in the vector at
        // +28.
        return GetIntListCount((std.IntVector*)((nint)self + 28));
    }

    internal static unsafe void* ReleaseThread(Dranolin.Threading.Thread* self, uint flags)
    {
        // Same destroy-then-optionally-delete pattern as ReleaseAttribute.
        DestroyThread(self);
        if ((flags & 1) != 0)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Copy assignment for a vector of 20-byte strings that reuses existing storage where it can.
    /// Self-assignment does nothing, and an empty source clears the list.
    /// </summary>
    internal static unsafe std.ResourceHandle* AssignStringList(std.ResourceHandle* self, std.ResourceHandle* _Right)
    {
        Dranolin.cwstring* middle;
        std.ResourceHandle* result;
        if (self != _Right)
        {
            if (GetStringListCount(_Right) == 0)
            {
                ClearStringList(self);
            }
            else if (GetStringListCount(_Right) <= GetStringListCount(self))
            {
                Dranolin.cwstring* copiedEnd = CopyStrings(*(int*)((nint)_Right + 12), *(int*)((nint)_Right + 16), *(int*)((nint)self + 12));
                DestroyStrings(self, copiedEnd, *(int*)((nint)self + 16));
                *(int*)((nint)self + 16) = *(int*)((nint)self + 12) + (int)GetStringListCount(_Right) * 20;
            }
            else if (GetStringListCount(_Right) <= GetStringListCapacity(self))
            {
                // middle splits the source into the part assigned over live strings and the part
                // constructed in raw storage.
                middle = (Dranolin.cwstring*)(*(int*)((nint)_Right + 12) + (int)(GetStringListCount(self) * 20));
                CopyStrings(*(int*)((nint)_Right + 12), middle, *(int*)((nint)self + 12));
                *(int*)((nint)self + 16) = CopyConstructStrings(self, middle, *(int*)((nint)_Right + 16), *(int*)((nint)self + 16));
            }
            else
            {
                // The source exceeds the capacity, so every string is destroyed and the block is
                // freed. The number of slots returned is (capacity end - begin) / 20.
                if (*(int*)((nint)self + 12) != 0)
                {
                    DestroyStrings(self, *(int*)((nint)self + 12), *(int*)((nint)self + 16));
                    DeallocateStrings((std.MoveOperand*)((nint)self + 8), *(int*)((nint)self + 12), (uint)((*(int*)((nint)self + 20) - *(int*)((nint)self + 12)) / 20));
                }
                // Room is reserved for exactly the source count, and strings are constructed only
                // if that succeeds.
                if (ReserveStringList(self, GetStringListCount(_Right)))
                {
                    *(int*)((nint)self + 16) = CopyConstructStrings(self, *(int*)((nint)_Right + 12), *(int*)((nint)_Right + 16), *(int*)((nint)self + 12));
                }
            }
        }
        result = self;
        return result;
    }

    internal static unsafe std.StringVectorIterator* GetBeginStringIterator(std.ResourceHandle* self, std.StringVectorIterator* _Result)
    {
        // begin comes from +12, and the iterator is tied to the container so checked iterators can
        // validate it.
        ConstructStringIterator(_Result, *(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.StringVectorIterator* GetEndStringIterator(std.ResourceHandle* self, std.StringVectorIterator* _Result)
    {
        // end comes from +16, one past the last string.
        ConstructStringIterator(_Result, *(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe uint GetStringListCount(std.ResourceHandle* self)
    {
        // The byte span is divided by the 20-byte element size. Example: 60 bytes gives 3 strings.
        return (uint)((*(int*)((nint)self + 16) - *(int*)((nint)self + 12)) / 20);
    }

    internal static unsafe Dranolin.cwstring* GetStringAt(std.ResourceHandle* self, uint _Pos)
    {
        // An out-of-range index invokes the CRT invalid-parameter handler, and the element address
        // is begin + index × 20.
        if (_Pos >= GetStringListCount(self))
        {
            _invalid_parameter_noinfo();
        }
        return (Dranolin.cwstring*)(*(int*)((nint)self + 12) + (int)(_Pos * 20));
    }

    internal static unsafe Dranolin.cwstring* DereferenceStringIterator(std.StringVectorIterator* self)
    {
        return GetStringIteratorCurrent((std.CwstringIterator*)self);
    }

    internal static unsafe Dranolin.cwstring* GetIteratorValue(std.StringVectorIterator* self)
    {
        return DereferenceStringIterator(self);
    }

    /// <summary>
    /// True exactly when EqualsStringIterator reports the two positions differ, which is the usual
    /// loop-termination test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsStringConstIteratorNotEqual(std.CwstringIterator* self, std.CwstringIterator* _Right)
    {
        int notEqual;
        if (!EqualsStringIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe std.IntVectorIterator* GetBeginIntIterator(std.IntVector* self, std.IntVectorIterator* _Result)
    {
        // The vector holds Thread pointers; begin is read from +12.
        ConstructThreadList(_Result, (Dranolin.Threading.Thread**)*(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.IntVectorIterator* GetEndIntIterator(std.IntVector* self, std.IntVectorIterator* _Result)
    {
        ConstructThreadList(_Result, (Dranolin.Threading.Thread**)*(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe uint GetIntListCount(std.IntVector* self)
    {
        // Elements are 4-byte pointers, so the count is the byte span shifted right by 2. Example:
        // 12 bytes gives 3.
        return (uint)((*(int*)((nint)self + 16) - *(int*)((nint)self + 12)) >> 2);
    }

    internal static unsafe std.NodeTree.iterator* GetBeginObjectIterator(std.NodeTree* self, std.NodeTree.iterator* _Result)
    {
        // The iterator is built from the node pointer held at +24 of the tree.
        ConstructNodeIterator(_Result, (std.NodeTree._Node*)*(int*)((nint)self + 24), self);
        return _Result;
    }

    internal static unsafe std.HandleListIterator* GetBeginHandleIterator(std.HandleList* self, std.HandleListIterator* _Result)
    {
        // The list holds Log pointers, and its begin is read from +12.
        ConstructLogList(_Result, (Dranolin.Log.Log**)*(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.HandleListIterator* GetEndHandleIterator(std.HandleList* self, std.HandleListIterator* _Result)
    {
        ConstructLogList(_Result, (Dranolin.Log.Log**)*(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    /// <summary>
    /// The set is a circular linked list whose sentinel pointer is stored at +20: the first element
    /// is the sentinel's next node, and the sentinel itself marks the end.
    /// </summary>
    internal static unsafe std.NodeSet.NodeSetIterator* GetFirstNodeIterator(std.NodeSet* self, std.NodeSet.NodeSetIterator* _Result)
    {
        ConstructNodeSetIterator(_Result, *(int*)GetNextNode(*(int*)((nint)self + 20)), self);
        return _Result;
    }

    internal static unsafe std.NodeSet.NodeSetIterator* GetEndNodeIterator(std.NodeSet* self, std.NodeSet.NodeSetIterator* _Result)
    {
        ConstructNodeSetIterator(_Result, *(int*)((nint)self + 20), self);
        return _Result;
    }

    internal static unsafe uint GetNodeCount(std.NodeSet* self)
    {
        // The element count is kept in the field at +24 rather than counted by walking the list.
        return (uint)(*(int*)((nint)self + 24));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNodeSetEmpty(std.NodeSet* self)
    {
        int empty;
        if (*(int*)((nint)self + 24) == 0)
        {
            empty = 1;
        }
        else
        {
            empty = 0;
        }
        return empty != 0;
    }

    /// <summary>
    /// Detaches every node first by pointing the sentinel's next and previous links at itself and
    /// zeroing the count, then frees the detached chain. On an empty set the first node is the
    /// sentinel, so the loop is skipped.
    /// </summary>
    internal static unsafe void ClearNodeSet(std.NodeSet* self)
    {
        std.NodeListBase._Node* node = (std.NodeListBase._Node*)*(int*)GetNextNode(*(int*)((nint)self + 20));
        *(int*)GetNextNode(*(int*)((nint)self + 20)) = *(int*)((nint)self + 20);
        *(int*)GetPreviousNode(*(int*)((nint)self + 20)) = *(int*)((nint)self + 20);
        *(int*)((nint)self + 24) = 0;
        while (!((nint)node == *(int*)((nint)self + 20)))
        {
            // next is read before the node is destroyed, because the node's memory is gone
            // afterwards.
            std.NodeListBase._Node* next = (std.NodeListBase._Node*)*(int*)GetNextNode(node);
            DestroyNode((std.DataListAllocator*)((nint)self + 8), node);
            DeallocateNode((std.DataListAllocator*)((nint)self + 8), node, 1);
            node = next;
        }
    }

    internal static unsafe std.AttributeListIterator* GetBeginAttributeIterator(std.AttributeList* self, std.AttributeListIterator* _Result)
    {
        // Attributes are stored as 4-byte DynamicDataObject pointers; begin is at +12 and end at
        // +16.
        ConstructAttributeIterator(_Result, *(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.AttributeListIterator* GetEndAttributeIterator(std.AttributeList* self, std.AttributeListIterator* _Result)
    {
        ConstructAttributeIterator(_Result, *(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe uint GetAttributeCount(std.AttributeList* self)
    {
        // Count is the byte span divided by 4. Example: 20 bytes gives 5 entries.
        return (uint)((*(int*)((nint)self + 16) - *(int*)((nint)self + 12)) >> 2);
    }

    internal static unsafe Dranolin.Data.DynamicDataObject** GetAttributeAt(std.AttributeList* self, uint _Pos)
    {
        // An index at or past the count invokes the invalid-parameter handler before the slot
        // address begin + index × 4 is formed.
        if (_Pos >= GetAttributeCount(self))
        {
            _invalid_parameter_noinfo();
        }
        return (Dranolin.Data.DynamicDataObject**)(*(int*)((nint)self + 12) + (int)(_Pos * 4));
    }

    internal static unsafe Dranolin.Data.DynamicDataObject** DereferenceAttributeIterator(std.AttributeListIterator* self)
    {
        return GetAttributeIteratorCurrent((std.DataObjectIterator*)self);
    }

    /// <summary>
    /// Negates EqualsAttributeIterator to give the loop-continuation test.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAttributeConstIteratorNotEqual(std.DataObjectIterator* self, std.DataObjectIterator* _Right)
    {
        int notEqual;
        if (!EqualsAttributeIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe Dranolin.Data.DynamicDataAttribute** DereferenceNodeIterator(std.NodeSet.NodeSetIterator* self)
    {
        // Returns the address of the current element rather than a copy of it.
        return GetNodeSetIteratorCurrent((std.NodeSet.GgIterator*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNodeConstIteratorNotEqual(std.NodeSet.GgIterator* self, std.NodeSet.GgIterator* _Right)
    {
        int notEqual;
        if (!EqualsNodeSetIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe std.DiContainer.iterator* GetBeginTaskIterator(std.DiContainer* self, std.DiContainer.iterator* _Result)
    {
        // The begin iterator is built from the node pointer stored at +24.
        ConstructTaskIterator(_Result, *(int*)((nint)self + 24), self);
        return _Result;
    }

    internal static unsafe std.DiNodeValue* DereferenceTaskIterator(std.DiContainer.iterator* self)
    {
        return GetTaskIteratorValue(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsTaskConstIteratorEqual(std.DiContainer.const_iterator* self, std.DiContainer.const_iterator* _Right)
    {
        // The invalid-parameter handler is invoked unless the first iterator passes
        // IteratorIsValid and IteratorEquals holds for the pair. Only after that are the node
        // pointers at +4 compared.
        if (!IteratorIsValid((std._Iterator_base_aux*)self) || !IteratorEquals((std._Iterator_base_aux*)self, (std._Iterator_base_aux*)_Right))
        {
            _invalid_parameter_noinfo();
        }
        int equal;
        if (*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4))
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        return equal != 0;
    }

    internal static unsafe std.EntryList.iterator* GetBeginEntryIterator(std.EntryList* self, std.EntryList.iterator* _Result)
    {
        // begin comes from GetBeginNodePointer and end from the node at +24, so an empty list
        // yields equal iterators.
        ConstructLogTreeIterator(_Result, (std.EntryList._Node*)*(int*)GetBeginNodePointer(self), self);
        return _Result;
    }

    internal static unsafe std.EntryList.iterator* GetEndEntryIterator(std.EntryList* self, std.EntryList.iterator* _Result)
    {
        ConstructLogTreeIterator(_Result, (std.EntryList._Node*)*(int*)((nint)self + 24), self);
        return _Result;
    }

    internal static unsafe uint GetByteBufferCount(std.ByteBufferVector* self)
    {
        // ByteBuffer elements are 8 bytes, so the count is the byte span shifted right by 3.
        // Example: 24 bytes gives 3.
        return (uint)((*(int*)((nint)self + 16) - *(int*)((nint)self + 12)) >> 3);
    }

    internal static unsafe Dranolin.ByteBuffer* GetByteBufferAt(std.ByteBufferVector* self, uint _Pos)
    {
        // An out-of-range index invokes the invalid-parameter handler, and the element address is
        // begin + index × 8.
        if (_Pos >= GetByteBufferCount(self))
        {
            _invalid_parameter_noinfo();
        }
        return (Dranolin.ByteBuffer*)(*(int*)((nint)self + 12) + (int)(_Pos * 8));
    }

    /// <summary>
    /// Same four cases as AssignStringList with 196-byte SchedulerEntry elements. Example: 1 live
    /// entry, capacity 1 and 2 incoming takes the reallocation path: destroy 1, free the block,
    /// reserve 2, construct 2, and end becomes begin + 392.
    /// </summary>
    internal static unsafe std.SchedulerEntryVector* AssignSchedulerList(std.SchedulerEntryVector* self, std.SchedulerEntryVector* _Right)
    {
        Dranolin.Time.SchedulerEntry* middle;
        std.SchedulerEntryVector* result;
        if (self != _Right)
        {
            if (GetSchedulerCount(_Right) == 0)
            {
                ClearSchedulerList(self);
            }
            else if (GetSchedulerCount(_Right) <= GetSchedulerCount(self))
            {
                Dranolin.Time.SchedulerEntry* copiedEnd = CopySchedulerEntries(*(int*)((nint)_Right + 12), *(int*)((nint)_Right + 16), *(int*)((nint)self + 12));
                DestroySchedulerEntries(self, copiedEnd, *(int*)((nint)self + 16));
                *(int*)((nint)self + 16) = *(int*)((nint)self + 12) + (int)GetSchedulerCount(_Right) * 196;
            }
            else if (GetSchedulerCount(_Right) <= GetSchedulerCapacity(self))
            {
                middle = (Dranolin.Time.SchedulerEntry*)(*(int*)((nint)_Right + 12) + (int)(GetSchedulerCount(self) * 196));
                CopySchedulerEntries(*(int*)((nint)_Right + 12), middle, *(int*)((nint)self + 12));
                *(int*)((nint)self + 16) = CopyConstructSchedulerEntries(self, middle, *(int*)((nint)_Right + 16), *(int*)((nint)self + 16));
            }
            else
            {
                if (*(int*)((nint)self + 12) != 0)
                {
                    DestroySchedulerEntries(self, *(int*)((nint)self + 12), *(int*)((nint)self + 16));
                    DeallocateSchedulerEntries((std.ConvertibleOperand*)((nint)self + 8), *(int*)((nint)self + 12), (uint)((*(int*)((nint)self + 20) - *(int*)((nint)self + 12)) / 196));
                }
                if (ReserveSchedulerList(self, GetSchedulerCount(_Right)))
                {
                    *(int*)((nint)self + 16) = CopyConstructSchedulerEntries(self, *(int*)((nint)_Right + 12), *(int*)((nint)_Right + 16), *(int*)((nint)self + 12));
                }
            }
        }
        result = self;
        return result;
    }

    internal static unsafe std.SchedulerEntryIterator* GetBeginSchedulerIterator(std.SchedulerEntryVector* self, std.SchedulerEntryIterator* _Result)
    {
        // Scheduler iterators take begin from +12 and end from +16.
        ConstructSchedulerEntries(_Result, (Dranolin.Time.SchedulerEntry*)*(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.SchedulerEntryIterator* GetEndSchedulerIterator(std.SchedulerEntryVector* self, std.SchedulerEntryIterator* _Result)
    {
        ConstructSchedulerEntries(_Result, (Dranolin.Time.SchedulerEntry*)*(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe Dranolin.Time.SchedulerEntry* DereferenceSchedulerIterator(std.SchedulerEntryIterator* self)
    {
        return GetSchedulerEntryBegin(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSchedulerConstIteratorNotEqual(std.SchedulerEntryConstIterator* self, std.SchedulerEntryConstIterator* _Right)
    {
        int notEqual;
        if (!EqualsSchedulerIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe Dranolin.Log.Log** DereferenceHandleIterator(std.HandleListIterator* self)
    {
        // Returns the address of the current slot, so the caller receives a Log** it can
        // dereference.
        return GetLogCurrent((std.IteratorBase*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLogListNotEqual(std.IteratorBase* self, std.IteratorBase* _Right)
    {
        int notEqual;
        if (!EqualsLogIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe std.NodeValue* DereferenceObjectIterator(std.NodeTree.iterator* self)
    {
        return GetNodeIteratorValue(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsObjectConstIteratorEqual(std.NodeTree.const_iterator* self, std.NodeTree.const_iterator* _Right)
    {
        if (!IteratorIsValid((std._Iterator_base_aux*)self) || !IteratorEquals((std._Iterator_base_aux*)self, (std._Iterator_base_aux*)_Right))
        {
            _invalid_parameter_noinfo();
        }
        int equal;
        if (*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4))
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        return equal != 0;
    }

    internal static unsafe std.LogEntryList* GetBeginLogIterator(std.LogMessageVector* self, std.LogEntryList* _Result)
    {
        // Log-message iterators take begin from +12 and end from +16.
        ConstructLogEntries(_Result, (Dranolin.Log.LogMessage*)*(int*)((nint)self + 12), (std._Container_base_aux*)self);
        return _Result;
    }

    internal static unsafe std.LogEntryList* GetEndLogIterator(std.LogMessageVector* self, std.LogEntryList* _Result)
    {
        ConstructLogEntries(_Result, (Dranolin.Log.LogMessage*)*(int*)((nint)self + 16), (std._Container_base_aux*)self);
        return _Result;
    }

    /// <summary>
    /// Copies the two 32-bit words into the pair: the value goes at offset 0 and the vector pointer
    /// at +4.
    /// </summary>
    internal static unsafe std.LogPair* InitializeLogPair(std.LogPair* self, uint* _Val1, std.LogMessageVector** _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(int*)((nint)self + 4) = *(int*)_Val2;
        return self;
    }

    internal static unsafe Dranolin.Log.LogMessage* DereferenceLogIterator(std.LogEntryList* self)
    {
        return GetLogEntryCurrent((std.LogEntryIterator*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLogMessageNotEqual(std.LogEntryIterator* self, std.LogEntryIterator* _Right)
    {
        int notEqual;
        if (!EqualsLogEntryIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe std.EntryIterator* DereferenceEntryIterator(std.EntryList.iterator* self)
    {
        return GetLogTreeIteratorValue(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEntryConstIteratorNotEqual(std.EntryList.const_iterator* self, std.EntryList.const_iterator* _Right)
    {
        int notEqual;
        if (!EqualsLogTreeConstIterator(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        return notEqual != 0;
    }

    internal static unsafe std.IntVectorIterator* ResetIntIterator(std.IntVectorIterator* self)
    {
        // Clears through the array-base routine and returns self so the call can be chained.
        ClearThreadBuffer((std.IntArrayBase*)self);
        return self;
    }

    internal static unsafe Dranolin.Threading.Thread** GetThreadArray(std.IntVectorIterator* self)
    {
        // Reads the current Thread pointer slot through the array-base view of the iterator.
        return GetThreadCurrent((std.IntArrayBase*)self);
    }
}
