/*
 * Wraps one WMI ManagementObject and calls its methods by name through typed helpers, one per
 * argument shape. Each helper builds the method name from a null-terminated char pointer, boxes
 * its ref arguments into an object array in order, calls InvokeMethod, and unboxes the result as a
 * uint status. A nonzero status is returned at once and leaves the ref arguments as passed; only a
 * zero status copies the array slots, where InvokeMethod leaves output values, back into them. The
 * copy constructor shares the wrapped object rather than copying it, and Dispose here does no
 * cleanup of its own.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;

namespace WmiHermes
{
    /// <summary>
    /// Abstract, and unsafe only because the helpers take the method name as a char pointer.
    /// </summary>
    internal unsafe abstract class WmiProxy : IDisposable
    {
        /// <summary>
        /// The one WMI instance every call goes to; no method here checks it for null, so a null
        /// object fails on first use with NullReferenceException.
        /// </summary>
        ManagementObject  m_gpWMIObject;

        public WmiProxy( WmiProxy Proxy )
        {
            // Shares the other proxy's ManagementObject reference, so both proxies act on the same
            // WMI instance; a null Proxy throws NullReferenceException.
            m_gpWMIObject = Proxy.m_gpWMIObject;
        }

        public WmiProxy( ManagementObject gpWMIObject )
        {
            m_gpWMIObject = gpWMIObject;
        }

        // -------------------------------------------------------------------------------
        //
        // Dispose of all unmanaged resource.
        //
        // -------------------------------------------------------------------------------

        virtual protected void Dispose( [MarshalAs(UnmanagedType.U1)] bool bDeterministicCall )
        {
        }

        // -------------------------------------------------------------------------------
        //
        // Call from client code when done with this object to indicate that all unmanaged
        // resource, must be disposed off.
        //
        // -------------------------------------------------------------------------------

        public void Dispose()
        {
            // Runs the virtual cleanup with true to mark a deterministic call, then tells the GC
            // not to finalize this object later, since cleanup has already run.
            Dispose( true );

            GC.SuppressFinalize( this );
        }

        public String GetWmiProperty( string strPropertyName )
        {
            // The cast throws InvalidCastException if the property is not a string, and yields
            // null if its value is null.
            return ( String )m_gpWMIObject.GetPropertyValue( strPropertyName );
        }

        public uint InvokeStringBytesStrings( char* szMethodName, ref String Argument0, ref byte[] Argument1, ref String Argument2, ref String Argument3 )
        {
            object[]  arrayArguments;
            uint      uiRetVal;
            // new string(char*) copies characters up to the first null character, so szMethodName
            // must point to a null-terminated name.
            string    strMethodName = new string( szMethodName );

            // InvokeMethod maps these slots to the WMI method's parameters by position, so the
            // order here must match the method's parameter order.
            arrayArguments = new object[ 4 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;
            arrayArguments[2] = Argument2;
            arrayArguments[3] = Argument3;

            // The cast unboxes, so it succeeds only when the method's return value is boxed as a
            // uint; a null return throws NullReferenceException.
            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            // Returning here skips the copy-back, so on failure every ref argument keeps the value
            // the caller passed in.
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            // Copy-back after success: InvokeMethod has written output values into the array, and
            // each slot is cast back to its declared type, throwing InvalidCastException on a type
            // mismatch.
            Argument0 = ( String )arrayArguments[0];
            Argument1 = ( byte[] )arrayArguments[1];
            Argument2 = ( String )arrayArguments[2];
            Argument3 = ( String )arrayArguments[3];

            return 0;
        }

        /// <summary>
        /// Same pattern as InvokeStringBytesStrings, for a string, two byte arrays and a string, in
        /// that order.
        /// </summary>
        public uint InvokeStringBytesBytesString( char* szMethodName, ref String Argument0, ref byte[] Argument1, ref byte[] Argument2, ref String Argument3 )
        {
            object[]  arrayArguments;
            uint      uiRetVal;
            String strMethodName = new string( szMethodName );

            arrayArguments = new object[ 4 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;
            arrayArguments[2] = Argument2;
            arrayArguments[3] = Argument3;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (byte[])arrayArguments[1];
            Argument2 = (byte[])arrayArguments[2];
            Argument3 = (string)arrayArguments[3];

            return 0;
        }

        /// <summary>
        /// Three-slot version of InvokeStringBytesStrings without the last string.
        /// </summary>
        public uint InvokeStringBytesString( char* szMethodName, ref String Argument0, ref byte[] Argument1, ref String Argument2 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 3 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;
            arrayArguments[2] = Argument2;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (byte[])arrayArguments[1];
            Argument2 = (string)arrayArguments[2];

            return 0;
        }

        /// <summary>
        /// Three strings in and, on success, three strings back; any of them may come back null.
        /// </summary>
        public uint InvokeThreeStrings( char* szMethodName, ref String Argument0, ref String Argument1, ref String Argument2 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            String strMethodName = new String( szMethodName );

            arrayArguments = new object[ 3 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;
            arrayArguments[2] = Argument2;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (string)arrayArguments[1];
            Argument2 = (string)arrayArguments[2];

            return 0;
        }

        public uint InvokeStringBool( char* szMethodName, ref String Argument0, ref bool Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            // Unboxing to bool, unlike the string casts, throws NullReferenceException if the slot
            // came back null.
            Argument1 = (bool  )arrayArguments[1];

            return 0;
        }


        public uint InvokeUintBool( char* szMethodName, ref uint Argument0, ref bool Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            // The same holds for uint: a null slot throws, and a value boxed as any other integer
            // type throws InvalidCastException, since unboxing needs the exact type.
            Argument0 = (uint  )arrayArguments[0];
            Argument1 = (bool  )arrayArguments[1];

            return 0;
        }

        public uint InvokeUintStringArray( char* szMethodName, ref uint Argument0, ref String[] Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (uint  )arrayArguments[0];
            // Cast as a whole array; a null slot yields a null array, not an empty one.
            Argument1 = (String[] )arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// Argument order is string first, then uint; the copy-back unboxes the uint with the same
        /// exact-type rule as InvokeUintBool.
        /// </summary>
        public uint InvokeStringUint( char* szMethodName, ref String Argument0, ref uint Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (uint)arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// Two strings, both passed in and both overwritten from the array on success.
        /// </summary>
        public uint InvokeTwoStrings( char* szMethodName, ref String Argument0, ref String Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (string)arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// A string and a byte array; on success Argument1 is replaced by the array object the slot
        /// holds, not filled in place.
        /// </summary>
        public uint InvokeStringBytes( char* szMethodName, ref String Argument0, ref byte[] Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];
            Argument1 = (byte[])arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// Bool first, then string; the bool is unboxed and fails on null as in InvokeStringBool.
        /// </summary>
        public uint InvokeBoolString( char* szMethodName, ref bool Argument0, ref String Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (bool)arrayArguments[0];
            Argument1 = (string)arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// Two uints, each subject to the exact-type unboxing rule on copy-back.
        /// </summary>
        public uint InvokeTwoUints( char* szMethodName, ref uint Argument0, ref uint Argument1 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            String strMethodName = new String( szMethodName );

            arrayArguments = new object[ 2 ];
            arrayArguments[0] = Argument0;
            arrayArguments[1] = Argument1;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (uint)arrayArguments[0];
            Argument1 = (uint)arrayArguments[1];

            return 0;
        }

        /// <summary>
        /// Single-argument helpers from here on follow the same status-then-copy-back order with a
        /// one-slot array.
        /// </summary>
        public uint InvokeUint( char* szMethodName, ref uint Argument0 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 1 ];
            arrayArguments[0] = Argument0;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (uint)arrayArguments[0];

            return 0;
        }

        public uint InvokeString( char* szMethodName, ref String Argument0 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 1 ];
            arrayArguments[0] = Argument0;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (string)arrayArguments[0];

            return 0;
        }

        /// <summary>
        /// The returned byte array replaces the caller's reference on success; on failure the
        /// caller's original array is kept.
        /// </summary>
        public uint InvokeBytes( char* szMethodName, ref byte[] Argument0 )
        {
            object[]  arrayArguments;
			uint     uiRetVal;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 1 ];
            arrayArguments[0] = Argument0;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (byte[])arrayArguments[0];

            return 0;
        }

        /// <summary>
        /// Same single-slot flow for a bool, which throws on a null slot when unboxed.
        /// </summary>
        public uint InvokeBool( char* szMethodName, ref bool Argument0 )
        {
			uint     uiRetVal;
            object[]  arrayArguments;
            string    strMethodName = new string( szMethodName );

            arrayArguments = new object[ 1 ];
            arrayArguments[0] = Argument0;

            uiRetVal = ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
            if( uiRetVal != 0 )
            {
                return uiRetVal;
            }

            Argument0 = (bool)arrayArguments[0];

            return 0;
        }

        /// <summary>
        /// With no arguments there is nothing to copy back, so the status is returned directly,
        /// zero or not.
        /// </summary>
        public uint InvokeNoArguments( char* szMethodName )
        {
            object[]  arrayArguments;
            string    strMethodName = new string( szMethodName );

            // An empty array is passed, so the method is invoked with no input values.
            arrayArguments = new object[ 0 ];

            return ( uint )m_gpWMIObject.InvokeMethod( strMethodName, arrayArguments );
        }
    }
}
