namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The TCP port of the instrument host service.
    /// </summary>
    public static class TcpPortConfig
    {
        public static int Tcp_Port = 9000;
    }
}
