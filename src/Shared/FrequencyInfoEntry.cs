/*
 * Holds one frequency's transmit rule, bounding channel, type and purpose flags, pin readings and
 * DFS ban time as a value struct, so assignment copies every field.
 */
namespace Shared {
    
    public struct FrequencyInfoEntry {
        
        public int Frequency;
        
        public TRANSMIT_TYPE TransmitType;
        
        public BOUNDING_CHANNEL BoundingChannel;
        
        /// <summary>
        /// The type and purpose flags are stored as bytes, one per field, rather than as bool.
        /// </summary>
        public byte IsTypeDfs;
        
        public byte IsTypeDfsLongCac;
        
        public byte IsTypeEtsi;
        
        public byte IsTypeReserved;
        
        public byte IsTypeGroupA;
        
        public byte IsTypeGroupB;
        
        public byte IsTypeGroupC;
        
        public byte IsTypeGroupD;
        
        /// <summary>
        /// CurrentPin and AveragePin are unsigned 16-bit, covering 0 to 65535.
        /// </summary>
        public ushort CurrentPin;
        
        public ushort AveragePin;
        
        public int DfsBanTime;
        
        public byte IsPurposeAuto;
        
        public byte IsPurposeRace;
        
        public byte IsPurposeLinkEstablish;
        
        public byte IsPurposeReserved;
    }
}
