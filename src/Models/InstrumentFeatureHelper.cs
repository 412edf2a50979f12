namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Tells which frame layouts an instrument model uses.
    /// </summary>
    public static class InstrumentFeatureHelper
    {
        /// <summary>
        /// "96pcr max3 and max4": Version 3 sends 3 ladder offsets a step and a 20-byte runtime
        /// body with Temp4; Version 4 sends 5 and a 24-byte body with Temp4 to Temp6.
        /// </summary>
        public static bool IsTempThreeLadderSupported(InstrumentFeature feature)
        {
            return feature.PlateType.AreEqual(PlateType.Pt96) && (feature.Version == 3 || feature.Version == 4);
        }

        /// <summary>
        /// Version 4 and above; Version 3 and below keep the 2118, 1062 and 358-byte fluorescence
        /// bodies, which have no k byte.
        /// </summary>
        public static bool Is2014MachineType(InstrumentFeature feature)
        {
            return feature.Version >= 4;
        }

        /// <summary>
        /// Only the Version 4 96-well layout, 3 values a well, gives the 585 and 586-byte
        /// fluorescence bodies.
        /// </summary>
        public static bool IsContinueCaptureMachine(InstrumentFeature feature)
        {
            return feature.PlateType.AreEqual(PlateType.Pt96) && feature.Version == 4;
        }

        /// <summary>
        /// The 8-well fast machine that PacketParser names is a 2014-type 16-well machine.
        /// </summary>
        public static bool IsFastMachine(InstrumentFeature feature)
        {
            return Is2014MachineType(feature) && feature.PlateType.AreEqual(PlateType.Pt16);
        }
    }
}
