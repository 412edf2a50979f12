namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Where an instrument is reached: a serial port name or an IP address, and the link type,
    /// "serial" or "tcp".
    /// </summary>
    public class InstrumentAddress
    {
        public string Address { get; set; }

        public string AddressType { get; set; }

        public static InstrumentAddress CreateSerialAddress(string portName)
        {
            return new InstrumentAddress() { Address = portName, AddressType = "serial" };
        }
    }
}
