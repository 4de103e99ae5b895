/*
 * NONE is zero, and the later members take 1 to 4 in declared order.
 */
namespace Shared {
    
    public enum BOUNDING_CHANNEL {
        
        BOUNDING_CHANNEL_NONE = 0,
        
        BOUNDING_CHANNEL_20MHZ_LEFT,
        
        BOUNDING_CHANNEL_20MHZ_RIGHT,
        
        BOUNDING_CHANNEL_10MHZ,
        
        BOUNDING_CHANNEL_5MHZ,
    }
}
