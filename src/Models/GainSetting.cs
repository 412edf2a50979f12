namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The eight channel gains and the gain steps of an experiment.
    /// </summary>
    public class GainSetting
    {
        public GainSetting()
        {
            this.Gains = new int[8];
        }

        public int BaselineStartCycleGain { get; set; }
        public int CrosstalkStartCycleGain { get; set; }
        public int AddGainValuePer3Cycle { get; set; }
        public int[] Gains { get; set; }
    }
}
