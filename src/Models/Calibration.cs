namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The calibration an experiment runs with.
    /// </summary>
    public class Calibration
    {
        public Calibration()
        {
            this.Gain = new GainSetting();
        }

        public GainSetting Gain { get; set; }
    }
}
