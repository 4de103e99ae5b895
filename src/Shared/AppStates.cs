namespace Shared {
    
    /// <summary>
    /// Connected is zero, so a default-initialised AppStates value reads as Connected.
    /// </summary>
    public enum AppStates {
        
        Connected = 0,
        
        Offline = 1,
    }
}
