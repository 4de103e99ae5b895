/*
 * Pairs a failsafe mode with a byte value from 0 to 255.
 */
namespace Shared {
    
    public struct SbusFailsafeChannel {
        
        public SBUS_FAILSAFE_CHANNEL_TYPE Type;
        
        public byte Value;
    }
}
