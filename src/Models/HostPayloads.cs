namespace Qualero.LineGene.Models
{
    /// <summary>
    /// A password change sent to the host service.
    /// </summary>
    public class ChangePasswordSet
    {
    }

    /// <summary>
    /// The host service's answer to a password change.
    /// </summary>
    public class ChangePasswordResults
    {
    }

    /// <summary>
    /// A user of the host service.
    /// </summary>
    public class UserInfo
    {
    }

    /// <summary>
    /// The host service's answer to a login.
    /// </summary>
    public class UserLoginResult
    {
    }

    /// <summary>
    /// A permission granted to a user.
    /// </summary>
    public class UserPermission
    {
    }

    /// <summary>
    /// The state of an instrument behind the host service.
    /// </summary>
    public class InstrumentState
    {
    }

    /// <summary>
    /// The conditions of an experiment query.
    /// </summary>
    public class UpperExperQueryCond
    {
    }

    /// <summary>
    /// An experiment file kept by the host service.
    /// </summary>
    public class ExperFileInfo
    {
    }

    /// <summary>
    /// What the host service tells about itself.
    /// </summary>
    public class UpperServiceInfo
    {
    }

    /// <summary>
    /// An experiment result to be saved by the host service.
    /// </summary>
    public class SaveExperResult
    {
    }

    /// <summary>
    /// What the host service needs to start a run.
    /// </summary>
    public class StartRunUpperNeedInfo
    {
    }

    /// <summary>
    /// A template kept by the host service.
    /// </summary>
    public class TemplateInfo
    {
    }
}
