using System.Collections.Generic;

namespace Qualero.LineGene.Models
{
    /// <summary>
    /// A detector's serial number and sensitivity.
    /// </summary>
    public class PMTInfo
    {
        public string SerialNo { get; set; }
        public double Sensitivity { get; set; }
    }

    /// <summary>
    /// The detectors of an instrument.
    /// </summary>
    public class PMTInfoCollection : List<PMTInfo>
    {
    }
}
