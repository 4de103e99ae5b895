/*
 * Download is 0 and the default; Undefined is last at 4.
 */
namespace Shared {
    
    public enum UpgradeStages {
        
        Download = 0,
        
        Burn = 1,
        
        Reset = 2,
        
        End = 3,
        
        Undefined = 4,
    }
}
