namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Lengths of the frame length field, in base-100 digits.
    /// </summary>
    public static class Constants
    {
        public const int ByteLengthOfInt16 = 2;
        public const int ByteLengthOfInt32 = 4;
    }
}
