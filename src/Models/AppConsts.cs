namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Values shared across the application.
    /// </summary>
    public static class AppConsts
    {
        /// <summary>
        /// Fluorescence values a well: 5 + 96 x 11 x 2 + 1 = 2118 bytes.
        /// </summary>
        public const int RawFlrCount = 11;

        /// <summary>
        /// The machine code of the last instrument that answered ConnectProtocol's 5-byte reply.
        /// </summary>
        public static byte InstrumentVersion { get; set; }
    }
}
