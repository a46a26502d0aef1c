/*
 * Opaque value type of 28 bytes with no managed fields; copy-assignment and release of its content
 * are forwarded to NativeModule through raw pointers.
 */
using System.Runtime.InteropServices;

namespace NativeStd
{
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct NativeString
    {
        public static unsafe void CopyAssign(NativeString* target, NativeString* source)
        {
            NativeModule.StringCopyAssign(target, source);
        }

        public static unsafe void Release(NativeString* target)
        {
            NativeModule.StringRelease(target);
        }
    }
}
