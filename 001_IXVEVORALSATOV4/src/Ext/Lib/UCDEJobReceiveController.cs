using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.UCDE.JobPackaging;
using Newtonsoft.Json;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Receives a remote job from the companion app over a loopback port: the app sends the job
    /// as a zip archive (print data and print ticket), which is unpacked into
    /// &lt;filePath&gt;\&lt;jobUniqueId&gt;; CreateJobInfo then writes &lt;jobUniqueId&gt;.hpjpkg
    /// describing it.
    /// </summary>
    public class UCDEJobReceiveController
    {
        #region - Private member Variables
        private Logger _Log = Logger.GetGeneralLogger();
        private string _JobId;
        private string _JobUniqueId;
        private int _Port;
        private string _FilePath;
        private string _SourcePath;
        #endregion

        #region - Public method
        public void Initialize(string jobId, string jobUniqueId, int port, string filePath)
        {
            _JobId = jobId;
            _JobUniqueId = jobUniqueId;
            _Port = port;
            _FilePath = filePath;
            _SourcePath = Path.Combine(filePath, jobUniqueId);
        }

        /// <summary>
        /// Connects to the app on 127.0.0.1:port and stores everything it sends. False when the
        /// connection fails, the data is no zip archive or an entry would land outside the job
        /// folder.
        /// </summary>
        public async Task<bool> Receive()
        {
            try
            {
                MemoryStream data = new MemoryStream();
                using (TcpClient client = new TcpClient())
                {
                    await client.ConnectAsync(IPAddress.Loopback, _Port);
                    await client.GetStream().CopyToAsync(data);
                }
                _Log.D($"[UCDEJobReceiveController] Job {_JobId}: received {data.Length} bytes");

                string root = Path.GetFullPath(_SourcePath) + Path.DirectorySeparatorChar;
                using (ZipArchive archive = new ZipArchive(data, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        {
                            _Log.E("[UCDEJobReceiveController] Entry outside the job folder: " + entry.FullName);
                            return false;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream source = entry.Open())
                        using (FileStream file = File.Create(target))
                        {
                            await source.CopyToAsync(file);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _Log.E("[UCDEJobReceiveController] Receive failed", e);
                return false;
            }
        }

        /// <summary>
        /// Writes &lt;jobUniqueId&gt;.hpjpkg naming the job folder and its print ticket (the file
        /// whose root is a PrintTicket). False when the job holds no ticket.
        /// </summary>
        public bool CreateJobInfo()
        {
            try
            {
                string ticket = Directory.EnumerateFiles(_SourcePath).FirstOrDefault(IsPrintTicket);
                if (ticket == null)
                {
                    _Log.E("[UCDEJobReceiveController] No print ticket in job " + _JobId);
                    return false;
                }
                DeliveryJsonProperties properties = new DeliveryJsonProperties
                {
                    SourcePath = _SourcePath,
                    DefaultPrintTicketFile = Path.GetFileName(ticket)
                };
                File.WriteAllText(Path.Combine(_FilePath, _JobUniqueId + ".hpjpkg"), JsonConvert.SerializeObject(properties));
                return true;
            }
            catch (Exception e)
            {
                _Log.E("[UCDEJobReceiveController] CreateJobInfo failed", e);
                return false;
            }
        }
        #endregion

        #region - Private method
        private static bool IsPrintTicket(string path)
        {
            try
            {
                return XElement.Load(path).Name.LocalName == "PrintTicket";
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
