/*
 * Gives each calling class an ILogger named after that class's full name and backed by NLog,
 * through a private adapter that forwards each call unchanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Qualero.LineGene.Commons.Log
{
    /// <summary>
    /// Hands out loggers named after their class that write through NLog; the program that uses
    /// the library configures NLog's targets.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Frame 1 must be the method that called this one. If this method were inlined, frame 1
        /// would be the caller's caller, and the logger would take that class's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            Type caller = new StackFrame(1, false).GetMethod().DeclaringType;
            return new NLogLogger(NLog.LogManager.GetLogger(caller.FullName));
        }

        private class NLogLogger : ILogger
        {
            private readonly NLog.Logger _logger;

            public NLogLogger(NLog.Logger logger)
            {
                _logger = logger;
            }

            public bool IsDebugEnabled { get { return _logger.IsDebugEnabled; } }

            public void Debug(string message, params object[] args)
            {
                _logger.Debug(message, args);
            }

            public void Info(string message, params object[] args)
            {
                _logger.Info(message, args);
            }

            public void Error(string message, params object[] args)
            {
                _logger.Error(message, args);
            }

            public void Error(Exception ex)
            {
                // The exception is handed to NLog together with its own message as the log text.
                _logger.Error(ex, ex.Message);
            }
        }
    }
}
