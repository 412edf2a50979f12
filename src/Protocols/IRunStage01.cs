/*
 * Read-only view of one run stage: its index, mode, cycle count and step collection.
 */
using Qualero.LineGene.Models;

namespace Qualero.LineGene.Communications.Protocols
{
    public interface IRunStage01
    {
        int CycleCount { get; }
        RunMode RunMode { get; }
        byte StageIndex { get; }
        RunStepCollection Steps { get; }
    }
}
