/*
 * Logs a Windows account on through LogonUser and impersonates that account on the current thread
 * until the instance is disposed. Either factory method creates the instance. Both constructors
 * pass the logon result to AfterLogOn, which either wraps the token and starts impersonation or
 * throws ImpersonationException. Dispose ends impersonation and then closes the token.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace SimpleImpersonation
{
    public sealed class Impersonation : IDisposable
    {
        readonly SafeTokenHandle handle;
        readonly WindowsImpersonationContext context;

        private Impersonation(string domain, string username, SecureString password, LogonType logonType)
        {
            IntPtr handle;
            // The password is copied into unmanaged Unicode memory, and the finally block zeroes
            // and frees it even if LogonUser throws.
            var passwordPtr = Marshal.SecureStringToGlobalAllocUnicode(password);
            bool loggedOn;
            try
            {
                loggedOn = NativeMethods.LogonUser(username, domain, passwordPtr, (int)logonType, 0, out handle);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
            }
            AfterLogOn(loggedOn, handle, out this.handle, out this.context);
        }

        private Impersonation(string domain, string username, string password, LogonType logonType)
        {
            IntPtr handle;
            var loggedOn = NativeMethods.LogonUser(username, domain, password, (int)logonType, 0, out handle);
            AfterLogOn(loggedOn, handle, out this.handle, out this.context);
        }

        public static Impersonation LogonUser(string domain, string username, string password, LogonType logonType)
        {
            return new Impersonation(domain, username, password, logonType);
        }

        public static Impersonation LogonUser(string domain, string username, SecureString password, LogonType logonType)
        {
            return new Impersonation(domain, username, password, logonType);
        }

        private void AfterLogOn(bool loggedOn, IntPtr handle, out SafeTokenHandle safeTokenHandle, out WindowsImpersonationContext windowsImpersonationContext)
        {
            if (!loggedOn)
            {
                // The error is read before CloseHandle runs, because that call could replace the
                // thread's last error.
                var error = Marshal.GetLastWin32Error();
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(handle);
                }
                throw new ImpersonationException(new System.ComponentModel.Win32Exception(error));
            }
            // The out parameters refer to the fields this.handle and this.context, so this
            // assignment already sets this.handle for the next line.
            safeTokenHandle = new SafeTokenHandle(handle);
            windowsImpersonationContext = WindowsIdentity.Impersonate(this.handle.DangerousGetHandle());
        }

        public void Dispose()
        {
            // Impersonation is undone before the token it relies on is closed.
            context.Dispose();
            handle.Dispose();
        }
    }
}
