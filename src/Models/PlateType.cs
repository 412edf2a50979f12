namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The plate an instrument takes, told apart by its well count.
    /// </summary>
    public class PlateType
    {
        public static readonly PlateType Pt96 = new PlateType(96);
        public static readonly PlateType Pt48 = new PlateType(48);
        public static readonly PlateType Pt16 = new PlateType(16);

        public PlateType(int wellCount)
        {
            this.WellCount = wellCount;
        }

        public int WellCount { get; private set; }

        /// <summary>
        /// Compares well counts, so a deserialized copy matches the static instance.
        /// </summary>
        public bool AreEqual(PlateType other)
        {
            return other != null && other.WellCount == this.WellCount;
        }
    }
}
