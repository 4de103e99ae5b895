namespace Shared {
    
    /// <summary>
    /// Online is zero, so a default-initialised AppStates value reads as Online.
    /// </summary>
    public enum AppStates {
        
        Online = 0,
        
        Offline = 1,
    }
}
