using System.Collections.Generic;

namespace Qualero.LineGene.Models
{
    /// <summary>
    /// The steps of a run stage.
    /// </summary>
    public class RunStepCollection : List<RunStep>
    {
    }
}
