/*
 * Values are explicit and sparse: 7, 8, 22 and 23 have no member, and casting such an int still
 * yields a Region with no matching name.
 */
namespace Shared {
    
    public enum Region {
        
        UNKNOWN = -1,
        
        US = 0,
        
        EURO = 1,
        
        JAPAN = 2,
        
        AUSTRALIA = 3,
        
        CANADA = 4,
        
        CHINA = 5,
        
        KOREA = 6,
        
        /// <summary>
        /// FIXED_ entries run contiguously from 9 to 21, and INDUSTRIAL stands apart at 24.
        /// </summary>
        FIXED_DEMO = 9,
        
        FIXED_US_INDOOR = 10,
        
        FIXED_US_OUTDOOR = 11,
        
        FIXED_US_FCC_14_30 = 12,
        
        FIXED_EUROPE_INDOOR = 13,
        
        FIXED_EUROPE_OUTDOOR = 14,
        
        FIXED_EUROPE_SRD = 15,
        
        FIXED_JAPAN_INDOOR = 16,
        
        FIXED_JAPAN_OUTDOOR = 17,
        
        FIXED_AUSTRALIA_INDOOR = 18,
        
        FIXED_AUSTRALIA_OUTDOOR = 19,
        
        FIXED_CANADA_INDOOR = 20,
        
        FIXED_CANADA_OUTDOOR = 21,
        
        INDUSTRIAL = 24,
    }
}
