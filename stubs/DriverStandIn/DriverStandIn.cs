// Stand-in for the print driver (host), the part that starts the dynamic dialog agent: it puts a job-data
// file and a ticket file into named shared memory blocks, starts the agent with -t -d -i -o -r, waits and
// prints the result and the output ticket. Windows only: named blocks do not cross processes elsewhere.
namespace DriverStandIn
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Usage: DriverStandIn.exe agent.exe REQUEST|INFO jobdata.xml ticket.xml
    /// </summary>
    public static class DriverStandInProgram
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: DriverStandIn.exe <agent.exe> REQUEST|INFO <jobdata.xml> <ticket.xml>");
                return 2;
            }

            var id = "DynamicDialogAgent" + Process.GetCurrentProcess().Id;
            var jobData = Encoding.UTF8.GetBytes(File.ReadAllText(args[2]));
            var ticket = Encoding.UTF8.GetBytes(File.ReadAllText(args[3]));
            long outSize = ticket.Length + 65536, resultSize = 4096;

            using (var jobDataBlock = CreateBlock(id + "_d", jobData, jobData.Length))
            using (var ticketBlock = CreateBlock(id + "_i", ticket, ticket.Length))
            using (var outTicketBlock = CreateBlock(id + "_o", null, outSize))
            using (var resultBlock = CreateBlock(id + "_r", null, resultSize))
            {
                var agent = Process.Start(args[0], string.Format(
                    "-t {0} -d {1}_d:{2} -i {1}_i:{3} -o {1}_o:{4} -r {1}_r:{5}",
                    args[1], id, jobData.Length, ticket.Length, outSize, resultSize));
                agent.WaitForExit();
                Console.WriteLine("exit code: " + agent.ExitCode);

                var result = ReadBlock(resultBlock, resultSize);
                Console.WriteLine("result: " + (result.Length == 0 ? "(nothing written)" : result));
                if (result.Length != 0)
                {
                    var resultXml = XElement.Parse(result);
                    if ((string)resultXml.Element("RETURN") == "UPDATED")
                    {
                        Console.WriteLine("output ticket:");
                        Console.WriteLine(ReadBlock(outTicketBlock, (long)resultXml.Element("PT_SIZE")));
                    }
                }
            }

            return 0;
        }

        private static MemoryMappedFile CreateBlock(string name, byte[] content, long size)
        {
            var block = MemoryMappedFile.CreateNew(name, size);
            if (content != null)
            {
                using (var view = block.CreateViewAccessor(0, size))
                {
                    view.WriteArray(0, content, 0, content.Length);
                }
            }

            return block;
        }

        private static string ReadBlock(MemoryMappedFile block, long size)
        {
            var bytes = new byte[size];
            using (var view = block.CreateViewAccessor(0, size))
            {
                view.ReadArray(0, bytes, 0, bytes.Length);
            }

            return Encoding.UTF8.GetString(bytes).TrimEnd('\0');
        }
    }
}
