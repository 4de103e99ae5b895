/*
 * Protected is 0, so a default-initialised value reads as Protected.
 */
namespace Shared {
    
    public enum FirmwareUpgradeType {
        
        Protected = 0,
        
        Production = 1,
        
        WithoutCheck = 2,
    }
}
