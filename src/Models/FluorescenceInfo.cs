namespace Qualero.LineGene.Models
{
    /// <summary>
    /// One channel's well values from a fluorescence ('l') packet.
    /// </summary>
    public class FluorescenceInfo
    {
        public int Stage { get; set; }
        public int Step { get; set; }
        public int Cycle { get; set; }
        public int Channel { get; set; }
        public double Temp { get; set; }
        public ushort[][] Flrs { get; set; }
        public int Gain { get; set; }
        public int k { get; set; }
        public double ChannelTemp { get; set; }
    }
}
