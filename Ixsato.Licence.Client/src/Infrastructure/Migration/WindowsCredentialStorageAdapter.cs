/*
 * Keeps string secrets in the Windows Credential Manager as generic credentials (type 1) keyed by
 * target name, through advapi32 calls. Values are stored as UTF-16 bytes and read back the same
 * way. On other platforms Store does nothing, Retrieve returns null and Remove does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Ixsato.Licence.Client.Application.Ports;

namespace Ixsato.Licence.Client.Infrastructure.Security;

public class CredentialStorage : ICredentialStorage
{
    public void Store(string key, string value)
    {
        // The blob size counts UTF-16 bytes, two per char, so "abc" gives 6; a null value throws
        // in GetByteCount before anything is written.
        var credential = new NativeMethods.CREDENTIAL
        {
            Flags = 0,
            Type = 1, // CRED_TYPE_GENERIC
            TargetName = key,
            Comment = "Ixsato Licence Client Auth0 token",
            LastWritten = DateTime.UtcNow.ToFileTimeUtc(),
            CredentialBlobSize = Encoding.Unicode.GetByteCount(value),
            CredentialBlob = Marshal.StringToCoTaskMemUni(value),
            Persist = 2, // CRED_PERSIST_LOCAL_MACHINE
            UserName = Environment.UserName
        };

        // CredWrite replaces an existing credential with the same target name and type. The
        // credential store is Windows-only: elsewhere nothing is stored.
        var success = !OperatingSystem.IsWindows() || NativeMethods.CredWrite(ref credential, 0);
        // The unmanaged copy of the secret is zeroed and freed before success is checked, so it is
        // released even when the write fails and an exception follows.
        if (credential.CredentialBlob != IntPtr.Zero)
        {
            Marshal.ZeroFreeCoTaskMemUnicode(credential.CredentialBlob);
        }

        if (!success)
        {
            throw new InvalidOperationException($"Failed to store credential '{key}'.");
        }
    }

    public string? Retrieve(string key)
    {
        // A target that is missing or unreadable gives null, as does any key off Windows; no error
        // code is passed on.
        if (!OperatingSystem.IsWindows() || !NativeMethods.CredRead(key, 1, 0, out var credentialPtr))
        {
            return null;
        }

        try
        {
            // The blob pointer refers to memory owned by CredRead, so the bytes are copied out
            // before CredFree releases it in the finally block.
            var credential = Marshal.PtrToStructure<NativeMethods.CREDENTIAL>(credentialPtr);
            var bytes = new byte[credential.CredentialBlobSize];
            Marshal.Copy(credential.CredentialBlob, bytes, 0, credential.CredentialBlobSize);
            // A credential stored as an empty string comes back as "", not null.
            return Encoding.Unicode.GetString(bytes);
        }
        finally
        {
            NativeMethods.CredFree(credentialPtr);
        }
    }

    public void Remove(string key)
    {
        // CredDelete's result is ignored, so removing a missing key is silent.
        if (OperatingSystem.IsWindows())
            NativeMethods.CredDelete(key, 1, 0);
    }

    private static class NativeMethods
    {
        [DllImport("advapi32.dll", EntryPoint = "CredWrite", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredWrite(ref CREDENTIAL credential, int flags);

        [DllImport("advapi32.dll", EntryPoint = "CredRead", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredRead(string target, int type, int flags, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        public static extern void CredFree(IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredDelete", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredDelete(string target, int type, int flags);

        /// <summary>
        /// Field order follows the native CREDENTIAL layout; CharSet.Unicode marshals the strings
        /// as UTF-16 pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDENTIAL
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }
    }
}
