/*
 * Plain holder for what PacketParser.ParseRuntimeInfo reads from a runtime packet. It has no
 * checks, so each property holds whatever the parser stores.
 */
namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Temperatures and run position from a runtime ('t') packet.
    /// </summary>
    public class RuntimeInfo
    {
        public double LeftTemp { get; set; }
        public double MiddleTemp { get; set; }
        public double RightTemp { get; set; }
        public double CoverTemp { get; set; }
        public int RunStage { get; set; }
        public int RunStep { get; set; }
        /// <summary>
        /// Program prints this value plus one, so 0 shows as cycle 1, next to CycleCount.
        /// </summary>
        public int RunCycle { get; set; }
        public int RunStepLeaveSeconds { get; set; }
        public double TargetTemp { get; set; }
        /// <summary>
        /// CoverState declares no members, so this value prints as its plain number.
        /// </summary>
        public CoverState CoverState { get; set; }
        public int CycleCount { get; set; }
        public double Temp4 { get; set; }
        public double Temp5 { get; set; }
        public double Temp6 { get; set; }
    }
}
