/*
 * Wraps the Win32Exception from a failed logon, takes its message and exposes its error codes.
 */
using System;

namespace SimpleImpersonation
{
    public class ImpersonationException : ApplicationException
    {
        public ImpersonationException(System.ComponentModel.Win32Exception win32Exception)
            : base(win32Exception.Message, win32Exception)
        {
        }

        public int ErrorCode
        {
            get
            {
                // The only constructor always stores a Win32Exception as InnerException, so this
                // cast holds.
                return ((System.ComponentModel.Win32Exception)InnerException).ErrorCode;
            }
        }

        public int NativeErrorCode
        {
            get
            {
                return ((System.ComponentModel.Win32Exception)InnerException).NativeErrorCode;
            }
        }
    }
}
