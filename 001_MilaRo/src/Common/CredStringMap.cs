/*
 * Stores string values in the Windows credential store as generic credentials, one per key, each
 * named by the container prefix, an underscore and the key. Set copies a managed Credential into a
 * NativeCredential for CredWrite. Get and List hand the native buffers from CredRead and
 * CredEnumerate to CredentialHandle, which copies them back into a Credential and frees them with
 * CredFree. Values are kept as UTF-16 text, and List recovers keys by stripping the prefix from
 * each target name. The only instance state is the prefix, so instances built with the same prefix
 * see the same entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using MilaRo.Common.Diagnostics;
using System.Runtime.InteropServices;

namespace MilaRo.Common
{
    // A way of using CredMan to store strings (keyed by string)
    [System.Security.SuppressUnmanagedCodeSecurity]
    public class CredStringMap
    {

        #region native methods
        /// <summary>
        /// Returns nonzero on success; Delete turns that into its bool result, so a missing key
        /// gives false.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW",
        CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int CredDelete([MarshalAs(UnmanagedType.LPWStr)] string TargetName,
              int Type,
              int Flags);

        /// <summary>
        /// A filter ending in an asterisk matches every target name with that prefix; on success
        /// paCredentials points to an array of Count pointers, one per matching credential.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredEnumerateW",
             CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int CredEnumerate([MarshalAs(UnmanagedType.LPWStr)] string Filter,
             int Flags, out int Count, out IntPtr paCredentials);

        /// <summary>
        /// Frees buffers returned by CredRead and CredEnumerate; CredentialHandle.ReleaseHandle and
        /// List call it.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredFree")]
        static extern void CredFree(IntPtr Buffer);

        /// <summary>
        /// On success Credential points to a native credential buffer that the caller must free
        /// with CredFree, which this class does through CredentialHandle.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredReadW",
           CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int CredRead([MarshalAs(UnmanagedType.LPWStr)] string TargetName,
       int Type, int Flags, out IntPtr Credential);

        /// <summary>
        /// The record is passed by reference in its native layout; with Flags 0 an entry with the
        /// same target name is replaced.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CredWriteW",
             CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int CredWrite([In] ref NativeCredential Credential, [In] int Flags);
        #endregion

        #region struct definitions

        /// <summary>
        /// Mirrors the native credential record field by field; order and types must stay as they
        /// are, because CredWrite reads it and PtrToStructure fills it by sequential layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential
        {
            public uint Flags;
            public int Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;

            /// <summary>
            /// Copies the blob size, marshals target name and value into unmanaged UTF-16 strings,
            /// and sets type, persistence and user name itself rather than taking them from cred.
            /// </summary>
            internal static NativeCredential GetNativeCredential(Credential cred)
            {

                NativeCredential ncred = new NativeCredential();
                ncred.AttributeCount = 0;
                ncred.Attributes = IntPtr.Zero;
                ncred.Comment = IntPtr.Zero;
                ncred.TargetAlias = IntPtr.Zero;
                ncred.Type = CRED_TYPE_GENERIC;
                ncred.Persist = CRED_PERSIST_LOCAL_MACHINE;
                // Size is the UTF-16 byte count without a terminator, e.g. "value" gives 10, and
                // CredWrite stores that many bytes from the blob pointer.
                ncred.CredentialBlobSize = cred.CredentialBlobSize;
                ncred.TargetName = Marshal.StringToCoTaskMemUni(cred.TargetName);
                ncred.CredentialBlob = Marshal.StringToCoTaskMemUni(cred.CredentialBlob);
                // The stored user name is the current process user's name.
                ncred.UserName = Marshal.StringToCoTaskMemUni(System.Environment.UserName);

                return ncred;
            }
        }

        /// <summary>
        /// Managed mirror of the native record with strings in place of pointers; it is the input
        /// to GetNativeCredential and the result of CredentialHandle.GetCredential.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct Credential
        {
            public uint Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public string CredentialBlob;
            public int Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }
        #endregion

        /// <summary>
        /// Generic is the only credential type this class writes, reads, deletes or lists;
        /// LOCAL_MACHINE persistence keeps entries across logon sessions on this computer.
        /// </summary>
        const int CRED_TYPE_GENERIC = 1;
        const int CRED_PERSIST_SESSION = 1;
        const int CRED_PERSIST_LOCAL_MACHINE = 2;
        const int CRED_PERSIST_NONE = 0;

        /// <summary>
        /// Prefix of every target name; Get, Delete and List find only entries written with the
        /// same prefix.
        /// </summary>
        protected string _container;

        public CredStringMap(string container)
        {
            _container = container;
        }

        public bool Set(string key, string value)
        {
            // With container "CredStringMap.UnitTest" and key "key" the target name is
            // "CredStringMap.UnitTest_key".
            string targetName = _container + "_" + key;
            Encoding unicode = System.Text.Encoding.Unicode;
            // Only the byte count is used; the blob itself travels as the string value.
            byte[] valueBytes = unicode.GetBytes(value);

            //build our Credential 
            Credential cred = new Credential
            {
                TargetName = targetName,
                CredentialBlob = value,
                CredentialBlobSize = (uint)(valueBytes.Length),
                AttributeCount = 0,
                Attributes = IntPtr.Zero,
                Comment = null,
                TargetAlias = null,
                Type = CRED_TYPE_GENERIC,
                Persist = CRED_PERSIST_LOCAL_MACHINE
            };

            NativeCredential ncred = NativeCredential.GetNativeCredential(cred);
            int written = CredWrite(ref ncred, 0);
            int lastError = Marshal.GetLastWin32Error();
            // True only when CredWrite reported success.
            return (written != 0);

        }

        /// <summary>
        /// Returns the stored value, or null when no credential has that target, the read fails, or
        /// copying it throws.
        /// </summary>
        public string Get(string key)
        {
            string targetName = _container + "_" + key;
            try
            {
                IntPtr nCredPtr;
                int read = CredRead(targetName, CRED_TYPE_GENERIC, 0, out nCredPtr);
                int lastError = Marshal.GetLastWin32Error();
                // CredRead returns zero when the target is missing, so a deleted or never-set key
                // yields null here.
                if (read == 0) return null;
                // Wrapping the pointer lets ReleaseHandle free the CredRead buffer with CredFree
                // when the handle is released.
                CredentialHandle credentialHandle = new CredentialHandle(nCredPtr);
                Credential cred = credentialHandle.GetCredential();
                return cred.CredentialBlob;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false when CredDelete fails, including when nothing is stored under that key.
        /// </summary>
        public bool Delete(string key)
        {
            string target = _container + "_" + key;
            int result = CredDelete(target, CRED_TYPE_GENERIC, 0);
            return (result != 0);
        }

        /// <summary>
        /// Returns the keys under this container, an empty array when enumeration fails or finds
        /// nothing, and null if an exception occurs.
        /// </summary>
        public string[] List()
        {
            // The trailing asterisk makes CredEnumerate match every target that begins with the
            // prefix and underscore.
            string filter = _container + "_*";
            try
            {
                IntPtr pCredentials;
                int count;
                int ret = CredEnumerate(filter, 0, out count, out pCredentials);
                if (ret == 0) return new string[0];
                if (count <= 0) return new string[0];
                //allocate an array for the results
                string[] results = new string[count];

                //for each pointer in the pCredentials array we need to create a Credential object
                for (int n = 0; n < count; n++)
                {
                    // Element n of the pointer array lies at byte offset n times the pointer size,
                    // e.g. offset 16 for n = 2 in a 64-bit process.
                    IntPtr nCredPtr = Marshal.ReadIntPtr(pCredentials, n * IntPtr.Size);
                    CredentialHandle credentialHandle = new CredentialHandle(nCredPtr);
                    Credential cred = credentialHandle.GetCredential();
                    // Each entry lies inside the one enumeration buffer, which is freed once below.
                    credentialHandle.SetHandleAsInvalid();
                    // Skips the container and the underscore: with the 22-character container
                    // "CredStringMap.UnitTest", "CredStringMap.UnitTest_key1" becomes "key1".
                    results[n] = cred.TargetName.Substring(_container.Length + 1); //strip the prefix off
                }
                CredFree(pCredentials);

                return results;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        //
        // Simple unit test
        //
        public static void UnitTest()
        {

            //Create a credential store with a prefix 

            CredStringMap test = new CredStringMap("CredStringMap.UnitTest");

            //add a new entry in the store
            test.Set("key", "value");

            //read it back
            string value = test.Get("key");
            // Set then Get must round-trip the exact string through the UTF-16 blob.
            Assert.IsTrue(value == "value");

            //Delete an entry
            test.Delete("key");

            //try to read it back - should fail
            value = test.Get("key");
            Assert.IsNull(value);

            //add another couple of entries
            test.Set("key1", "value1");
            test.Set("key2", "value2");

            //list the entries
            string[] entries = test.List();
            Assert.IsTrue(entries.Length == 2);
            Assert.IsTrue(entries[0] == "key1");
            Assert.IsTrue(entries[1] == "key2");

            //Check then read the entries again
            Assert.IsTrue(test.Get(entries[0]) == "value1");
            Assert.IsTrue(test.Get(entries[1]) == "value2");
        }

        /// <summary>
        /// Owns one native credential pointer; the base class treats 0 and -1 as invalid, and
        /// ReleaseHandle runs when the handle is disposed or finalized.
        /// </summary>
        private sealed class CredentialHandle : Microsoft.Win32.SafeHandles.CriticalHandleZeroOrMinusOneIsInvalid
        {

            internal CredentialHandle(IntPtr handle)
            {
                SetHandle(handle);
            }

            //convert to a Credential we know
            internal Credential GetCredential()
            {
                // Only a live pointer is read; a zero pointer or one already marked invalid throws
                // InvalidOperationException instead.
                if (!IsInvalid)
                {
                    // Get the Credential from the mem location
                    NativeCredential ncred = (NativeCredential)Marshal.PtrToStructure(handle, typeof(NativeCredential));

                    // Create a managed Credential type and fill it with data from the native counterpart.
                    Credential cred = new Credential();
                    cred.CredentialBlobSize = ncred.CredentialBlobSize;
                    // The blob size is in bytes and each UTF-16 char takes two, so a 10-byte blob
                    // gives a 5-character string.
                    cred.CredentialBlob = Marshal.PtrToStringUni(ncred.CredentialBlob, (int)ncred.CredentialBlobSize / 2);
                    cred.UserName = Marshal.PtrToStringUni(ncred.UserName);
                    cred.TargetName = Marshal.PtrToStringUni(ncred.TargetName);
                    cred.TargetAlias = Marshal.PtrToStringUni(ncred.TargetAlias);
                    cred.Type = ncred.Type;
                    cred.Flags = ncred.Flags;
                    cred.Persist = (int)ncred.Persist;
                    return cred;
                }
                else
                {
                    throw new InvalidOperationException("Invalid CriticalHandle!");
                }
            }

            // Perform any specific actions to release the handle in the derived class.
            protected override bool ReleaseHandle()
            {
                // An invalid handle has nothing of its own to free.
                if (IsInvalid)
                {
                    return false;
                }

                CredFree(handle);
                // Marking the handle invalid after CredFree keeps a later release from freeing the
                // same buffer again.
                SetHandleAsInvalid();
                return true;
            }
        }

    }
}
