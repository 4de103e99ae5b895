/*
 * HOLD is 0 and the default; SET is 1.
 */
namespace Shared {
    
    public enum SBUS_FAILSAFE_CHANNEL_TYPE {
        
        SBUS_FAILSAFE_CHANNEL_TYPE_HOLD = 0,
        
        SBUS_FAILSAFE_CHANNEL_TYPE_SET = 1,
    }
}
