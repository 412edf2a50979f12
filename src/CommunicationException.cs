/*
 * Defines the errors raised by the protocol layer: the CommunicationException family for malformed
 * or unexpected responses, and ErrorNoticeException, which SendThenWaitReply throws when the
 * device sends an error notice for the command it sent.
 */
using System;
namespace Qualero.LineGene.Communications
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message)
            : base(message) { }
    }
    public class CommInvalidPacketException : CommunicationException
    {
        public CommInvalidPacketException(string message)
            : base(message) { }
        public CommInvalidPacketException()
            : base("Invalid packet.") { }
    }
    public class CommWrongResponseException : CommunicationException
    {
        public CommWrongResponseException(string message)
            : base(message) { }
        public CommWrongResponseException()
            : base("Wrong response.") { }
    }

    /// <summary>
    /// Derives directly from Exception, so a handler that catches CommunicationException does not
    /// catch it.
    /// </summary>
    public class ErrorNoticeException : Exception
    {
        public ErrorNoticeException(string message)
            : base(message) { }
    }
}
