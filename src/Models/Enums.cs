namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The lid state byte of a runtime packet.
    /// </summary>
    public enum CoverState
    {
    }

    /// <summary>
    /// The fault code of an instrument.
    /// </summary>
    public enum InstrumentFaltType
    {
    }

    /// <summary>
    /// How the channel gains are set.
    /// </summary>
    public enum GainType
    {
        Manual,
        Auto
    }

    /// <summary>
    /// The run-mode byte of a run stage.
    /// </summary>
    public enum RunMode
    {
        Qpcr,
        Scan
    }
}
