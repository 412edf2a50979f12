/*
 * Plain settings of one step: target temperature, ramp rate, hold time and scan flags. The
 * optional gradient, extension, step and ladder values stay null unless set.
 */
namespace Qualero.LineGene.Models
{
    /// <summary>
    /// One step of a run stage.
    /// </summary>
    public class RunStep
    {
        public double TargetTemp { get; set; }
        public double RampRate { get; set; }
        public double? GradTemp { get; set; }
        public double? ExtionTargetTemp { get; set; }
        public double? StepTemp { get; set; }
        public double? LadderSet { get; set; }
        public int? ExtionBeginCycle { get; set; }
        public int HoldingSeconds { get; set; }
        public bool IsScan { get; set; }
        public bool IsContinueScan { get; set; }
        public double?[] LadderTemps { get; set; }

        /// <summary>
        /// Indexes LadderTemps directly. A null array throws NullReferenceException, an index
        /// outside it throws IndexOutOfRangeException, and an element may itself be null.
        /// </summary>
        public double? GetLadderTemp(int index)
        {
            return this.LadderTemps[index];
        }
    }
}
