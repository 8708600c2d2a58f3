/*
 * Copies an object's instance fields, in reflection order, into one unmanaged block, and frees
 * that block again. A string field becomes a pointer to its own UTF-8 copy, and a bool field
 * becomes a 4-byte int. A static map ties each block pointer to its string allocations, so
 * DestroyStructure must get that same pointer to free both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace System.Runtime.InteropServices
{
    internal static class MarshalStruct
    {
        public static IntPtr StructureToPtr(object structure)
        {
            FieldInfo[] fields = structure.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);

            // The size adds pointer size for each string and 4 bytes for each bool, with no
            // padding between fields; on 64-bit, {string, bool, int} gives 8+4+4=16.
            int size = 0;

            foreach (FieldInfo field in fields)
            {
                if (field.FieldType == typeof(string))
                    size += Marshal.SizeOf(typeof(IntPtr));
                else
                    if (field.FieldType == typeof(bool))
                        size += Marshal.SizeOf(typeof(Int32));
                    else
                        size += Marshal.SizeOf(field.FieldType);
            }

            IntPtr pnt = Marshal.AllocHGlobal(size);


            List<IntPtr> myStrings = new List<IntPtr>();
            myStringsForObject.Add(pnt, myStrings);

            int offset = 0;
            foreach (FieldInfo field in fields)
            {
                object value = null;

                if (field.FieldType == typeof(string))
                {
                    string valString = (field.GetValue(structure) as string);

                    if (valString == null)
                        value = IntPtr.Zero;
                    else
                    {
                        // Encoding is UTF8
                        byte[] valBytes = System.Text.Encoding.UTF8.GetBytes(valString);


                        // The two extra bytes hold the 16-bit zero that WriteInt16 writes right
                        // after the text bytes.
                        value = Marshal.AllocHGlobal(valBytes.Length + 2);
                        myStrings.Add((IntPtr)value);


                        Marshal.Copy(valBytes, 0, (IntPtr)value, valBytes.Length);
                        Marshal.WriteInt16((IntPtr)value, valBytes.Length, 0);

                    }
                }
                else
                    if (field.FieldType == typeof(Boolean))
                    {
                        value = ((bool)field.GetValue(structure) == true) ? 1 : 0;
                    }
                    else
                        value = field.GetValue(structure);


                Marshal.StructureToPtr(value, IntPtr.Add(pnt, offset), false);


                // Advancing by the size of the value just written keeps the offsets in step with
                // the sizes summed above.
                offset += Marshal.SizeOf(value);
            }




            return pnt;
        }

        public static void DestroyStructure(IntPtr ptr)
        {
            // A pointer that StructureToPtr did not return, or that was already destroyed, throws
            // KeyNotFoundException here.
            List<IntPtr> strings = myStringsForObject[ptr];
            MarshalStruct.myStringsForObject.Remove(ptr);
            foreach (IntPtr p in strings)
                Marshal.FreeHGlobal(p);
            Marshal.FreeHGlobal(ptr);
        }
        static private Dictionary<IntPtr, List<IntPtr>> myStringsForObject = new Dictionary<IntPtr, List<IntPtr>>();
    }
}
