/*
 * The default of 0 is INDOOR, not UNKNOWN, which is -1.
 */
namespace Shared {
    
    public enum SubRegion {
        
        UNKNOWN = -1,
        
        INDOOR = 0,
        
        OUTDOOR = 1,
        
        SRD = 2,
        
        All = 3,
    }
}
