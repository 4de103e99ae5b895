/*
 * DENY is 0, so a default-initialised value reads as DENY.
 */
namespace Shared {
    
    public enum TRANSMIT_TYPE {
        
        TRANSMIT_TYPE_DENY = 0,
        
        TRANSMIT_TYPE_ALLOW = 1,
        
        TRANSMIT_TYPE_40MHZ_ONLY = 2,
    }
}
