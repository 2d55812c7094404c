/*
 * Asks a COM object for its IDispatch type information and returns the first entry as a .NET Type;
 * when there is none, it throws or returns null, as the caller chooses.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace CalvoLin.POS.Aldelo
{
    /// <summary>
    /// Reads the .NET type of a COM object's IDispatch type information, so its methods can be listed.
    /// </summary>
    public static class DispatchUtility
    {
        /// <summary>
        /// This uses the IDispatch IID with an IUnknown layout, so the two methods fill the first
        /// two IDispatch slots. Their order must stay as it is.
        /// </summary>
        [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDispatchInfo
        {
            [PreserveSig]
            int GetTypeInfoCount(out int typeInfoCount);

            void GetTypeInfo(int typeInfoIndex, int lcid, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(TypeToTypeInfoMarshaler))] out Type typeInfo);
        }

        public static Type GetType(object obj, bool throwIfNotFound)
        {
            var dispatch = obj as IDispatchInfo;
            int count;
            // A nonzero HRESULT counts as no type information, because PreserveSig hands it back
            // instead of throwing. A count of zero counts the same way.
            if (dispatch == null || dispatch.GetTypeInfoCount(out count) != 0 || count < 1)
            {
                if (throwIfNotFound)
                    throw new InvalidCastException("The object has no IDispatch type information.");
                return null;
            }
            Type type;
            dispatch.GetTypeInfo(0, 0, out type);
            return type;
        }
    }
}
