/*
 * The interop layout is 6 inline bytes of macId followed by 64 inline bytes of serial.
 */
namespace Shared {
    
    public struct RegisteredDeviceInfoSDK {
        
        /// <summary>
        /// A default struct leaves both arrays null.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] macId;
        
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=64)]
        public byte[] serial;
    }
}
