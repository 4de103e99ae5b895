/*
 * No member is zero, so default(SIDE) matches neither TX nor RX.
 */
namespace Shared {
    
    public enum SIDE {
        
        UNKNOWN = -1,
        
        TX = 1,
        
        RX = 2,
    }
}
