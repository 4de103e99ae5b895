/*
 * The codes run from _40M at 0 to _5M at 3; UNKNOWN is -1 and AUTO is 255.
 */
namespace Shared {
    
    public enum Bandwidth {
        
        UNKNOWN = -1,
        
        _40M = 0,
        
        _20M = 1,
        
        _10M = 2,
        
        _5M = 3,
        
        AUTO = 255,
    }
}
