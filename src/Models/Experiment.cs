using System.Collections.Generic;

namespace Qualero.LineGene.Models
{
    /// <summary>
    /// An experiment: its calibration, scanned lines and sampled channels.
    /// </summary>
    public class Experiment
    {
        public Experiment()
        {
            this.Calibration = new Calibration();
            this.ScanMethod = new ScanMethod();
            this.SamplingChannels = new List<byte>();
        }

        public Calibration Calibration { get; set; }

        public ScanMethod ScanMethod { get; set; }

        /// <summary>
        /// The 1-based numbers of the sampled channels.
        /// </summary>
        public List<byte> SamplingChannels { get; set; }

        public byte[] GetSamplingChannels()
        {
            return this.SamplingChannels.ToArray();
        }
    }
}
