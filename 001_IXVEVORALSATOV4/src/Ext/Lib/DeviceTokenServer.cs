/*
 * Serves a device token to one local client over a loopback TCP connection.
 * ExecuteDeviceTokenServer first starts a background loop that keeps fetching the token through
 * UCDEInteroper into _DeviceToken. It then listens on a port the system picks, publishes that port
 * through the aggregation delegate and a named event, and blocks until one client connects. The
 * client sends small JSON requests: a token request waits for the background loop to fill
 * _DeviceToken, gets a reply, and stops the loop, while a close request or a closed connection
 * ends the server. The stream, client and listener are closed before the method returns.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Util;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class DeviceTokenServer
    {
        private OneDriver.Log4NetLogger.Logger _Log = OneDriver.Log4NetLogger.Logger.GetGeneralLogger();

        private readonly DeviceTokenServiceArgument _ServiceArgument;

        private readonly UCDEInteroper _UCDEInteroper;

        /// <summary>
        /// Takes a target name and a string and returns a count; SaveTCPPortNumber treats any
        /// result other than the string's length as a failed write.
        /// </summary>
        private readonly Func<string, string, long> _AggregationModelSetString;

        /// <summary>
        /// Loop flag for the background token fetch; set by StartMonitoringDeviceToken, cleared by
        /// StopMonitoringDeviceToken and read on the background task.
        /// </summary>
        private bool _KeepStatusMonitoring = false;

        /// <summary>
        /// Latest non-blank token from the background loop, written on the background task and read
        /// by the request loop; it stays empty until a fetch succeeds.
        /// </summary>
        private string _DeviceToken = string.Empty;

        /// <summary>How long a token request waits for a token, in milliseconds.</summary>
        private const int DeviceTokenWaitTimeout = 5000;
        #region - Constructor

        public DeviceTokenServer(DeviceTokenServiceArgument argument, UCDEInteroper ucdeInteroper, Func<string, string, long> aggregationModelSetString)
        {
            _ServiceArgument = argument;

            _UCDEInteroper = ucdeInteroper;

            _AggregationModelSetString = aggregationModelSetString;
        }
        #endregion

        #region - Public method

        /// <summary>
        /// Blocks the calling thread for the whole session and returns only after the client sends
        /// close, the connection closes, or an error is logged.
        /// </summary>
        public void ExecuteDeviceTokenServer()
        {
            _Log.I("[DeviceTokenServer:ExecuteDeviceTokenServer] Enter");

            // Monitoring starts before the listener, so fetching is already running while the
            // client is still connecting.
            StartMonitoringDeviceToken();

            TcpListener server = null;
            TcpClient client = null;
            NetworkStream stream = null;
            try
            {
                var localIP = IPAddress.Parse("127.0.0.1");
                // Port 0 lets the system pick a free port, which can be read from LocalEndpoint
                // only after Start.
                server = new TcpListener(localIP, 0);

                server.Start();
                // The port must be published before AcceptTcpClient, because the client learns
                // where to connect only from this write and the event it signals.
                SaveTCPPortNumber((ushort)((IPEndPoint)server.LocalEndpoint).Port);
                _Log.D("[DeviceTokenServer:ExecuteDeviceTokenServer] Server waiting for client with port number : {0}", ((IPEndPoint)server.LocalEndpoint).Port);

                // Only one client is accepted; the listener takes no further connections.
                client = server.AcceptTcpClient();
                _Log.D("[DeviceTokenServer:ExecuteDeviceTokenServer] Client connected.");

                stream = client.GetStream();

                while (true)
                {
                    Byte[] buffer = new Byte[256];
                    // Each read of up to 256 bytes is handled as one whole message.
                    int bytesRead = stream.Read(buffer, 0, buffer.Length);

                    if (bytesRead > 0)
                    {
                        string clientMessage = Encoding.Default.GetString(buffer, 0, bytesRead);
                        // Newlines, tabs and spaces are removed so the exact comparisons below can
                        // match, e.g. { "getDeviceToken" : null } becomes {"getDeviceToken":null};
                        // any other message is ignored and the loop reads again.
                        clientMessage = clientMessage.Replace("\n", string.Empty).Replace("\t", string.Empty).Replace(" ", string.Empty);

                        if (clientMessage == @"{""getDeviceToken"":null}")
                        {
                            // Answers with an empty token when none comes within the wait.
                            DateTime tokenDeadline = DateTime.Now.AddMilliseconds(DeviceTokenWaitTimeout);
                            while (string.IsNullOrWhiteSpace(_DeviceToken) && DateTime.Now < tokenDeadline)
                            {
                                Thread.Sleep(1);
                            }

                            string deviceToken = @"{""getDeviceToken"":""" + _DeviceToken + @"""}";
                            stream.Write(Encoding.UTF8.GetBytes(deviceToken), 0, deviceToken.Length);
                            _Log.D("[DeviceTokenServer:ExecuteDeviceTokenServer] Write success!");

                            // The loop stops after the first answer, so a later token request gets
                            // whatever token is already held.
                            StopMonitoringDeviceToken();
                        }
                        else if (clientMessage == @"{""close"":null}")
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Read returns 0 when the client has closed its side of the connection.
                        _Log.D("[DeviceTokenServer:ExecuteDeviceTokenServer] Zero byte read!");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.E(ex);
            }
            finally
            {
                stream?.Close();
                client?.Close();
                server?.Stop();
            }

            // Also clears the flag when the server ends without any token request or after an
            // error.
            StopMonitoringDeviceToken();
        }
        #endregion

        #region - Private method

        private void StartMonitoringDeviceToken()
        {
            _KeepStatusMonitoring = true;
            // Fetches run back to back with no delay until the flag is cleared; the task is not
            // awaited and ends on its own after its current fetch completes.
            Task.Run(async () =>
            {
                while (_KeepStatusMonitoring)
                {
                    try
                    {
                        string token = await GetDeviceToken();
                        // A failed fetch keeps the token of an earlier one.
                        _DeviceToken = string.IsNullOrWhiteSpace(token) ? _DeviceToken : token;
                    }
                    catch (Exception e)
                    {
                        _Log.E(e);
                    }
                }

                _Log.D("[StartMonitoringDeviceToken] _DeviceToken length : {0}", _DeviceToken?.Length ?? 0);

                return;
            });
        }

        private void StopMonitoringDeviceToken()
        {
            _KeepStatusMonitoring = false;
        }

        /// <summary>
        /// Returns an empty string on any failure, including when the printer UUID cannot be read,
        /// so the background loop keeps its earlier token.
        /// </summary>
        private async Task<string> GetDeviceToken()
        {
            string token = string.Empty;

            try
            {
                string printerUUID = Interface.UCDEServiceMain.GetPrinterUUID(_ServiceArgument.InPT.XmlDocument);

                token = await _UCDEInteroper.GetDeviceToken("IppPrint.v1", printerUUID);
            }
            catch (Exception e)
            {
                _Log.E(e);
            }

            return token;
        }

        /// <summary>
        /// Writes the result record, then signals the ready event even if the write count did not
        /// match. For port 50123 it writes
        /// &lt;RESULT&gt;&lt;RETURN&gt;SUCCESS&lt;/RETURN&gt;&lt;TCP_PORT_NUMBER&gt;50123&lt;/TCP_PORT_NUMBER&gt;&lt;/RESULT&gt;;
        /// port 0 would give ERROR.
        /// </summary>
        private void SaveTCPPortNumber(ushort tcpPortNum)
        {
            try
            {
                const string resultFormat = @"<RESULT><RETURN>{0}</RETURN><TCP_PORT_NUMBER>{1}</TCP_PORT_NUMBER></RESULT>";
                string result = (tcpPortNum == 0) ? "ERROR" : "SUCCESS";
                string strData = string.Format(resultFormat, result, tcpPortNum);

                _Log.D("[DeviceTokenServer:SaveTCPPortNumber] result data in shared memory : {0}", strData);
                if (_AggregationModelSetString(_ServiceArgument.OutResult.Name, strData) != strData.Length)
                {
                    _Log.D("[DeviceTokenServer:SaveTCPPortNumber] Failed to write TCP port number in shared memory");
                }

                NotifyTCPPortNumberReady(_ServiceArgument.TCPPortNumReadyEventName);
            }
            catch (Exception e)
            {
                _Log.E(e);
            }
        }

        /// <summary>
        /// Opens an event by name and sets it. If no event with that name exists, OpenExisting
        /// throws and the error is only logged.
        /// </summary>
        private void NotifyTCPPortNumberReady(string eventName)
        {
            try
            {
                EventWaitHandle tcpPortNumReadyEvent = EventWaitHandle.OpenExisting(eventName);
                tcpPortNumReadyEvent.Set();
                tcpPortNumReadyEvent.Close();
            }
            catch (Exception e)
            {
                _Log.E(e);
            }
        }
        #endregion
    }
}
