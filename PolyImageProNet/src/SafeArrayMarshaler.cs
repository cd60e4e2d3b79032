/*
 * Turns a SAFEARRAY pointer returned by the engine into a managed byte, short or int array.
 * GetInstance keeps one marshaler per cookie, guarded by a lock, and the interop layer passes the
 * pointer to MarshalNativeToManaged. That method copies the data out and frees both the data block
 * and the descriptor, so the cleanup callbacks have nothing left to release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PolyImageProNet
{
    /// <summary>
    /// Copies a one-dimensional SAFEARRAY handed back by the engine into a new managed array of the
    /// element type named by the cookie ("byte", "short" or "int"), then frees the SAFEARRAY. Mono
    /// marshals no SAFEARRAY into an array itself.
    /// </summary>
    class SafeArrayMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// Holds the header of a one-dimensional SAFEARRAY followed by its single bound. Field
        /// order and sizes must match the native layout, or PtrToStructure reads cElements and
        /// lLbound at the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SAFEARRAY
        {
            public ushort cDims;
            public ushort fFeatures;
            public uint cbElements;
            public uint cLocks;
            public IntPtr pvData;
            public uint cElements;
            public int lLbound;
        }

        static readonly Dictionary<string, SafeArrayMarshaler> instances = new Dictionary<string, SafeArrayMarshaler>();
        readonly Type m_ElementType;

        SafeArrayMarshaler(Type elementType)
        {
            m_ElementType = elementType;
        }

        public static ICustomMarshaler GetInstance(string cookie)
        {
            lock(instances)
            {
                SafeArrayMarshaler m;
                if(!instances.TryGetValue(cookie, out m))
                {
                    // Any cookie other than "short" or "int" gives byte elements.
                    m = new SafeArrayMarshaler(cookie == "short" ? typeof(short) : cookie == "int" ? typeof(int) : typeof(byte));
                    instances[cookie] = m;
                }
                return m;
            }
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            if(pNativeData == IntPtr.Zero)
                return null;
            SAFEARRAY sa = (SAFEARRAY)Marshal.PtrToStructure(pNativeData, typeof(SAFEARRAY));
            // The element count comes from the native byte count: 6 native elements of 2 bytes
            // read with cookie "int" give 12 bytes, so 3 ints.
            int bytes = (int)(sa.cElements * sa.cbElements);
            int size = Marshal.SizeOf(m_ElementType);
            Array result = Array.CreateInstance(m_ElementType, bytes / size);
            if(m_ElementType == typeof(byte))
                Marshal.Copy(sa.pvData, (byte[])result, 0, result.Length);
            else if(m_ElementType == typeof(short))
                Marshal.Copy(sa.pvData, (short[])result, 0, result.Length);
            else
                Marshal.Copy(sa.pvData, (int[])result, 0, result.Length);
            // Both blocks are released with FreeHGlobal, so the engine must allocate them from
            // that heap, and the pointer is dead once this returns.
            Marshal.FreeHGlobal(sa.pvData);
            Marshal.FreeHGlobal(pNativeData);
            return result;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            return IntPtr.Zero;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            // The native parameter is a single pointer to the descriptor.
            return IntPtr.Size;
        }
    }
}
