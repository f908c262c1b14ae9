/*
 * Reads the dialog agent's startup arguments into one shared AggregationModel and moves XML text
 * between this process and named shared memory. CreateInstance must run before
 * ReadArgumentFromSharedMemory. That method takes flag/value pairs naming shared-memory blocks as
 * "name:size". Input blocks are read and parsed to XML at once, while output blocks keep only
 * their name and size for later writes through SetString. The job data then names a print queue
 * whose capabilities are fetched from the local print server and handed to StringDictionary; the
 * Util helpers do UTF-8 conversion and a repeating-key XOR over UTF-16 bytes with Base64 text.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Util
{
    using System.Text;

    public static class Helper
    {
        /// <summary>
        /// Returns UTF-8 bytes of the string; Encrypt and Decrypt use it to build their XOR key.
        /// </summary>
        public static byte[] GetASCIIBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static byte[] GetBytes(string str)
        {
            // Copies the raw UTF-16 code units with no byte-order mark, two bytes per char, so
            // "ab" yields 4 bytes; Decrypt reads them back with Encoding.Unicode, which is
            // little-endian UTF-16.
            var bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string Encrypt(string inputstring)
        {
            var key = GetASCIIBytes("<xor-key-placeholder>");
            byte[] plainText = GetBytes(inputstring);
            // Byte i is XORed with key byte i mod key length, so the key repeats: with a 5-byte
            // key, byte 7 uses key byte 2. Running the same pass again restores the input, which
            // Decrypt relies on.
            for (int i = 0; i < plainText.Length; i++)
            {
                plainText[i] ^= key[i % key.Length];
            }

            return System.Convert.ToBase64String(plainText);
        }

        /// <summary>
        /// Reverses Encrypt by Base64-decoding, repeating the same XOR and reading the bytes as
        /// UTF-16; input that is not valid Base64 makes Convert.FromBase64String throw
        /// FormatException.
        /// </summary>
        public static string Decrypt(string inputPW)
        {
            var key = GetASCIIBytes("<xor-key-placeholder>");
            var cipher = System.Convert.FromBase64String(inputPW);
            for (int j = 0; j < cipher.Length; j++)
            {
                cipher[j] ^= key[j % key.Length];
            }

            return Encoding.Unicode.GetString(cipher);
        }
    }

    /// <summary>
    /// UTF-8 conversions in both directions, written as extension methods.
    /// </summary>
    public static class StringExtension
    {
        public static string ByteToString(this byte[] strByte)
        {
            return Encoding.UTF8.GetString(strByte);
        }

        public static byte[] StringToBytes<T>(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }
    }
}

namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Model
{
    using System.Collections.Generic;
    using System.IO;
    using System.Printing;
    using System.Windows;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Util;

    /// <summary>
    /// Process-wide holder of the dialog arguments, reached through Instance; the constructor is
    /// private, so CreateInstance builds it once and DeleteInstance clears it so a later
    /// CreateInstance starts fresh.
    /// </summary>
    public class AggregationModel
    {
        public enum DialogTypeEnum
        {
            INVALID,
            INFO,
            REQUEST
        }

        private DialogTypeEnum _DialogType;

        private DialogArgument _InJobData;

        private DialogArgument _InPC;

        private DialogArgument _InPT;

        private DialogArgument _OutPT;

        private DialogArgument _OutResult;

        public static AggregationModel Instance { get; private set; }

        private readonly Dictionary<string, string> _XPathDictionary = new Dictionary<string, string>();

        private string _Name;

        public DialogTypeEnum DialogType
        {
            get { return this._DialogType; }
        }

        public DialogArgument InJobData
        {
            get { return this._InJobData; }
        }

        public DialogArgument InPC
        {
            get { return this._InPC; }
        }

        public DialogArgument InPT
        {
            get { return this._InPT; }
        }

        public DialogArgument OutPT
        {
            get { return this._OutPT; }
        }

        public DialogArgument OutResult
        {
            get { return this._OutResult; }
        }

        public string Name
        {
            get { return this._Name; }
        }

        private AggregationModel()
        {
            // Stays INVALID until a "-t" argument is parsed.
            this._DialogType = DialogTypeEnum.INVALID;
            this._XPathDictionary.Add(
                "JobManualDuplex",
                @"//psf:Feature[@name='ns0000:JobManualDuplex']/psf:Option");
        }

        public static void CreateInstance()
        {
            if (Instance == null)
            {
                Instance = new AggregationModel();
            }
        }

        public static void DeleteInstance()
        {
            Instance = null;
        }

        public void ReadArgumentFromSharedMemory(StartupEventArgs arguments)
        {
            try
            {
                // Arguments come in flag/value pairs, so the index moves by two: for "-t request
                // -i pt:4096" the first pass reads "-t"/"request", the second "-i"/"pt:4096".
                // Unknown flags are skipped with their value; an odd count makes Args[i + 1] throw
                // into the catch below.
                for (var i = 0; i < arguments.Args.Length; i += 2)
                {
                    if (arguments.Args[i] == "-t")
                    {
                        // ToUpper lets "request" match REQUEST; a name outside the enum makes
                        // Enum.Parse throw into the catch, and the remaining arguments are not
                        // read.
                        _DialogType = (DialogTypeEnum)(System.Enum.Parse(typeof(DialogTypeEnum), arguments.Args[i + 1].ToUpper()));
                    }
                    else if (arguments.Args[i] == "-d")
                    {
                        this._InJobData = this.CreateDialogArgument(arguments, i + 1, DialogArgumentType.InJobData);
                    }
                    else if (arguments.Args[i] == "-i")
                    {
                        this._InPT = this.CreateDialogArgument(arguments, i + 1, DialogArgumentType.InTicket);
                    }
                    else if (arguments.Args[i] == "-o")
                    {
                        this._OutPT = this.CreateDialogArgument(arguments, i + 1, DialogArgumentType.OutTicket);
                    }
                    else if (arguments.Args[i] == "-r")
                    {
                        this._OutResult = this.CreateDialogArgument(arguments, i + 1, DialogArgumentType.OutResult);
                    }
                }
                // Depends on "-d" having been read: without it, or without a PRINTER_QUEUE
                // element, this line throws and the catch falls back to default English strings.
                string queueName = Instance.InJobData.XmlDocument.XPathSelectElement("//PRINTER_QUEUE").Value;
                if (!string.IsNullOrEmpty(queueName))
                {
                    using (var localprintserver = new LocalPrintServer())
                    using (var printQueue = localprintserver.GetPrintQueue(queueName))
                    using (var inpcReader = new StreamReader(printQueue.GetPrintCapabilitiesAsXml()))
                    {
                        var inpcStr = inpcReader.ReadToEnd();
                        // The capabilities text is parsed into InPC before StringDictionary
                        // receives its document.
                        _InPC = CreateSelfDialogArgument(inpcStr, DialogArgumentType.InCapability);
                        StringDictionary.Instance.SetPrinterCapability(this._InPC.XmlDocument);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure above ends here, so fields not yet assigned stay null and strings
                // fall back to English.
                StringDictionary.Instance.SetDefaultEnglishString();
                System.Console.WriteLine(ex);
            }
        }

        private DialogArgument CreateDialogArgument(StartupEventArgs e, int position, DialogArgumentType dialogArgumentType)
        {
            // Expects "name:size", e.g. "ticket:4096" gives key "ticket" and size 4096; a missing
            // colon or a non-numeric size throws to the caller.
            string[] kv = e.Args[position].Split(':');
            string key = kv[0];
            long size = long.Parse(kv[1]);

            XElement xml = null;

            // Only input arguments are loaded now; output arguments keep a null document and are
            // written later under their key.
            if (dialogArgumentType == DialogArgumentType.InJobData
                || dialogArgumentType == DialogArgumentType.InTicket
                || dialogArgumentType == DialogArgumentType.InCapability)
            {
                xml = this.GetXML(key, size);
            }

            return new DialogArgument(dialogArgumentType, key, xml, size);
        }

        private DialogArgument CreateSelfDialogArgument(string argFullstring, DialogArgumentType dialogArgumentType)
        {
            // The capabilities did not come from shared memory, so the enum name serves as the key
            // and the character count, not a byte count, as the size.
            var key = dialogArgumentType.ToString();
            long size = argFullstring.Length;

            XElement xml = null;
            if (dialogArgumentType == DialogArgumentType.InCapability)
            {
                xml = XElement.Parse(argFullstring);
            }

            return new DialogArgument(dialogArgumentType, key, xml, size);
        }

        private string GetString(string key, long size)
        {
            // Any failure while opening or reading is logged and yields an empty string.
            var result = string.Empty;

            try
            {
                using (var mmfHelper = new MemoryMapHelper())
                {
                    mmfHelper.OpenSharedMemory(key, size);
                    result = mmfHelper.ReadString();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }

            return result;
        }

        private XElement GetXML(string key, long size)
        {
            // NUL characters are removed because XML text cannot contain them; an empty or
            // malformed result makes XElement.Parse throw to the caller.
            return XElement.Parse(this.GetString(key, size).Replace("\0", string.Empty));
        }

        /// <summary>
        /// Sizes the block named key to the converted bytes, writes them and returns that byte
        /// count, which callers report as PT_SIZE. Unlike GetString, failures here are not caught.
        /// </summary>
        public static long SetString(string key, string value)
        {
            long size = 0;

            using (var mmfHelper = new MemoryMapHelper())
            {
                var byteValue = MemoryMapHelper.StringToByte(value);
                size = byteValue.Length;
                mmfHelper.OpenSharedMemory(key, size);
                mmfHelper.WriteMemory(byteValue);
            }

            return size;
        }
    }
}
