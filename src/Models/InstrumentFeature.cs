namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The model of the connected instrument: its plate and its machine code (ConnectProtocol's
    /// InstrumentVersion).
    /// </summary>
    public class InstrumentFeature
    {
        public PlateType PlateType { get; set; }

        public int Version { get; set; }
    }
}
