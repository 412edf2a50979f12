/*
 * Finds a serial port on which the instrument answers the connect handshake and returns an open
 * connection on that port. Ports listed in a config file are skipped, an explicit address narrows
 * the search to that one port, and each candidate is opened and probed with ConnectProtocol.
 * Probing runs in two passes with growing read timeouts, and the winning port is remembered for
 * the next call's port listing. When no port answers, a CommunicationException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Models;

using Qualero.LineGene.Communications.Protocols;
using System.IO;
using System.Reflection;

namespace Qualero.LineGene.Communications
{
    public class SerialConnectionFactory : IConnectionFactory
    {
        protected static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This holds the port that answered on the last successful call; it is passed to
        /// GetPortNames and reset to null before each search runs, so it stays null after a search
        /// that ran and failed.
        /// </summary>
        private string _lastPortName = null;

        public IConnection Connect(InstrumentAddress address, IConnection reusedConn)
        {
            string assems = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); //bin/debug目录
            // The config folder sits beside the assembly's folder: the path goes one level above
            // it, then into config, where the unavailable-port list is kept.
            string root = Path.GetDirectoryName(assems);
            string configDir = Path.Combine(root, "config");
            string unavailablePortFile = Path.Combine(configDir, "unavailablePort.cfg");
            List<string> unavailablePorts = new List<string>();
            if (File.Exists(unavailablePortFile))
            {
                string[] fileArray = File.ReadAllLines(unavailablePortFile, Encoding.UTF8);
                for (int i = 0; i < fileArray.Count(); ++i)
                {
                    // Entries are stored upper-case, one port name per line, so the later checks
                    // compare against upper-case names.
                    unavailablePorts.Add(fileArray[i].ToUpper());
                }
            }
            SerialConnection serialConn = null;

            serialConn = reusedConn as SerialConnection;
            if (serialConn == null)
            {
                serialConn = new SerialConnection();
            }
            
            // A reused connection that is still open is closed first, so Open can be called on it
            // for each candidate port.
            if (serialConn.IsOpen)
            {
                serialConn.Close();
            }

            string[] portArray = SerialConnection.GetPortNames(_lastPortName);
            if (!string.IsNullOrEmpty(address.Address))
            {
                // A requested port must appear exactly, case included, among the listed names; it
                // then becomes the only candidate.
                if (!portArray.Any(x => x == address.Address))
                    throw new CommunicationException(string.Format("Serial port {0} is invalid.", address.Address));
                portArray = new[] { address.Address };
            }

            if (portArray.Length == 0) throw new CommunicationException("Not found available serial port.");

            _lastPortName = null;

            List<String> triedPorts = new List<string>();
            
            try
            {
                serialConn.ReadTimeoutMillseconds = 1000;
                foreach (var port in portArray)
                {
                    logger.Info("Connect(Models.InstrumentAddress address, IConnection reusedConn){0}", port);
                    if (unavailablePorts.Count > 0)
                    {
                        // A port in the unavailable list is skipped in both passes, even when it
                        // was requested explicitly, and that case ends in the final exception.
                        if (unavailablePorts.Contains(port.ToLower()) || unavailablePorts.Contains(port.ToUpper()))
                        {
                            continue;
                        }
                    }

                    try
                    {
                        serialConn.Open(InstrumentAddress.CreateSerialAddress(port));
                        var protocol = serialConn.CreateProtocol<ConnectProtocol>();
                        try
                        {
                            // A probe that returns without throwing counts as success, and the
                            // winning port is written back into the caller's address.
                            protocol.Execute();

                            _lastPortName = port;
                            address.Address = port;

                            return serialConn;
                        }
                        catch (Exception ex)
                        {
                            logger.Debug("connect {0}, error:{1}", port, ex.Message);
                        }
                        serialConn.Close();
                        // Only ports that opened but failed the handshake go on to the second
                        // pass; a port whose Open throws is not retried.
                        triedPorts.Add(port);
                    }
                    catch (Exception ex)
                    {
                        logger.Debug("open {0}, error:{1}", port, ex.Message);
                    }
                }

                // The second pass retries those ports with a 2000 ms read timeout, up from 1000 ms
                // in the first, and swallows every error.
                serialConn.ReadTimeoutMillseconds = 2000;
                foreach (var port in triedPorts)
                {
                    logger.Info("Connect(Models.InstrumentAddress address, IConnection reusedConn) TryNext{0}", port);
                    if (unavailablePorts.Count > 0)
                    {
                        if (unavailablePorts.Contains(port.ToLower()) || unavailablePorts.Contains(port.ToUpper()))
                        {
                            continue;
                        }
                    }
                    try
                    {
                        serialConn.Open(InstrumentAddress.CreateSerialAddress(port));
                        var protocol = serialConn.CreateProtocol<ConnectProtocol>();
                        try
                        {
                            protocol.Execute();

                            _lastPortName = port;
                            address.Address = port;

                            return serialConn;
                        }
                        catch (Exception)
                        {
                        }
                        serialConn.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                // The finally block leaves the timeout at 3000 ms whether a port was found or not,
                // so a returned connection carries that value.
                serialConn.ReadTimeoutMillseconds = 3000;
            }

            throw new CommunicationException("Failed to connect instrument.");
        }
    }
}
