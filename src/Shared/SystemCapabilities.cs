/*
 * Holds three capability flags stored as bytes rather than bool.
 */
namespace Shared {
    
    public struct SystemCapabilities {
        
        public byte SupportsBandwidth20Mhz;
        
        public byte SupportsBandwidth40Mhz;
        
        public byte SupportsFixedFrequency;
    }
}
