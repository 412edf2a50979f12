using System;

namespace Qualero.LineGene.Commons.Log
{
    /// <summary>
    /// The logger that the library's classes write to.
    /// </summary>
    public interface ILogger
    {
        bool IsDebugEnabled { get; }

        void Debug(string message, params object[] args);

        void Info(string message, params object[] args);

        void Error(string message, params object[] args);

        void Error(Exception ex);
    }
}
