/*
 * One antenna is zero; two antennas implicitly takes 1.
 */
namespace Shared {
    
    public enum FINE_ANTENNA {
        
        FINE_ANTENNA_ONE_ANTENNA = 0,
        
        FINE_ANTENNA_TWO_ANTENNAS,
    }
}
