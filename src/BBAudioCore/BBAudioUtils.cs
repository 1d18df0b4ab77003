/*
 * Converts managed objects to raw pointers and back through GCHandle, so native code can hold a
 * reference; PointerToObject recovers the target from such a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace BBAudioCore
{
    public class BBAudioUtils
    {
        unsafe static public void* ObjectToPointer(GCHandle handle)
        {
            return GCHandle.ToIntPtr(handle).ToPointer();
        }

        unsafe static public void* ObjectToPointer(Object obj)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(obj)).ToPointer();
        }

        unsafe static public Object PointerToObject(void* ptr)
        {
            return GCHandle.FromIntPtr(new IntPtr(ptr)).Target;
        }
    }
}
