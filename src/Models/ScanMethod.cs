/*
 * Holds which plate lines an experiment scans, as a list of line numbers and a scan-all flag.
 */
using System.Collections.Generic;

namespace Qualero.LineGene.Models
{
    /// <summary>
    /// Which plate lines (0 to 7) an experiment scans.
    /// </summary>
    public class ScanMethod
    {
        public ScanMethod()
        {
            this.ScanLines = new List<int>();
        }

        public bool IsScanAll { get; set; }

        public List<int> ScanLines { get; set; }

        public bool IsScanLine(int line)
        {
            // Checks ScanLines alone and ignores IsScanAll, so an empty list answers false for
            // every line.
            return this.ScanLines.Contains(line);
        }
    }
}
