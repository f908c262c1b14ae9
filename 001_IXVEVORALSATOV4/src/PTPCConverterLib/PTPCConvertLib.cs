/*
 * Converts between an intermediate PrintTicket/PrintCapabilities pair and a standard pair that is
 * widened by master extension XML and by device-capability JSON and property-bag data. The
 * constructor only stores the raw intermediate elements. Initialize loads the master extension
 * documents, either from its arguments or from embedded resources, then parses the intermediate
 * documents and sets the initialized status that every conversion checks first.
 * ConvertToStandardPC and ConvertToStandardPT build the standard PC and PT and share the resulting
 * stdPCschema, and ConvertToIntermediatePT splits a standard PT back into the features the
 * intermediate PC knows plus a packed JobExtPT parameter that ConvertToStandardPT later unpacks.
 * Schema objects are turned back into XElements through GetXmlStream.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;

using log4net;

using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;
using IXVEVO.RALSATO.V4.CompressString;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces;

namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>
    /// Keeps state across calls: the parsed intermediate PC and PT, the last standard PC built, the
    /// device-caps inputs, and flags that record whether those inputs were applied. Methods read
    /// what earlier calls left behind, so order matters: Initialize first, then a standard
    /// conversion, then ConvertToIntermediatePT.
    /// </summary>
    public class PTPCConvertLib : IPTPCConvertLib
    {
        /// <summary>
        /// Initialize matches these suffixes against manifest resource names with EndsWith. Each
        /// suffix carries the full ".StaticXML." segment, so a plain suffix such as
        /// ".StaticXML.MasterExtPC.xml" cannot match a RALSATO resource name, and a RALSATO suffix
        /// cannot match a plain one.
        /// </summary>
        public const string MasterExtPCPath = ".StaticXML.MasterExtPC.xml";
        public const string MasterExtPTPath = ".StaticXML.MasterExtPT.xml";
        public const string JsonCap2PCPath = ".StaticXML.JsonCap2PC.xml";
        public const string RALSATOJsonCap2PCPath = ".StaticXML.RALSATOJsonCap2PC.xml";
        public const string RALSATOMasterExtPCPath = ".StaticXML.RALSATOMasterExtPC.xml";
        public const string RALSATOMasterExtPTPath = ".StaticXML.RALSATOMasterExtPT.xml";
        /// <summary>
        /// Raw intermediate PT as supplied. The IntermediatePT getter returns it while no parsed
        /// ticket exists.
        /// </summary>
        private XElement intermediatePTelement = null;
        /// <summary>
        /// Raw intermediate PC as supplied. It is parsed only in Initialize, so a PC given after
        /// Initialize is never read.
        /// </summary>
        private XElement intermediatePCelement = null;
        /// <summary>
        /// Parsed intermediate PC, set only in Initialize. ExtractIntPT uses it to decide which
        /// features and parameters stay in the intermediate PT.
        /// </summary>
        private PrintSchemaCapabilities intermediatePCschema = null;
        /// <summary>
        /// Standard PC shared by all three conversions. ConvertToStandardPC replaces it,
        /// ConvertToStandardPT reuses or rebuilds it, and ConvertToIntermediatePT may rebuild it
        /// from the master extension PC.
        /// </summary>
        private PrintSchemaCapabilities stdPCschema = null;
        /// <summary>
        /// Parsed intermediate PT. ConvertToIntermediatePT replaces it with its output, so a later
        /// ConvertToStandardPT unpacks the JobExtPT packed there.
        /// </summary>
        private PrintSchemaTicket intermediatePTschema = null;

        /// <summary>
        /// JSON device caps for the job. When this is empty, ApplyDeviceCapsToStandardPC reads the
        /// JobJsonDeviceCaps parameter of the intermediate PT instead.
        /// </summary>
        private string _JobJsonDeviceCaps = null;
        /// <summary>
        /// Cleared by the JobJsonDeviceCaps setter and set only when ApplyDeviceCapsToStandardPC
        /// succeeds. When it is false, ConvertToIntermediatePT rebuilds the standard PC. Direct
        /// writes to _JobJsonDeviceCaps inside the convert methods leave it unchanged.
        /// </summary>
        private bool _bJsonDeviceCapsApplied = false;

        /// <summary>
        /// Auto-adjust rules handed to PTHandler. They come from SetAutoAdjustmentSets or are
        /// replaced by GetAutoAdjustSet when ApplyDeviceCapsToStandardPC gets a non-empty set from
        /// the device caps.
        /// </summary>
        private List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>>
          autoAdjustmentSets = null;
        /// <summary>
        /// Tells PTHandler.HandlingByJsonCap2PC whether autoAdjustmentSets holds usable rules.
        /// </summary>
        private bool bAutoAdjustDictsReady = false;

        /// <summary>
        /// WriteXmlTolog writes files when this flag is true or when the converter runs on the R
        /// queue.
        /// </summary>
        private bool _IsPTPCLoggingEnabled = false;
        /// <summary>
        /// Advances from NotInitialized to PTInitialized or PCInitialized and then to
        /// PTPCInitialized. ConvertToStandardPC requires PTPCInitialized. ConvertToStandardPT
        /// rejects only NotInitialized. ConvertToIntermediatePT rejects NotInitialized and
        /// PTInitialized.
        /// </summary>
        public ConverterInitializeStatus initialized { get; set; } = ConverterInitializeStatus.NotInitialized;

        /// <summary>Gets or sets the master extension PT that specifies all extra PrintTicket features, options and parameters not supported by PCL.</summary>
        /// 1. master input and output path
        public XElement MasterExtPT { get; set; } = null;

        /// <summary>Gets or sets the master extension PC that specifies all extra features, options and parameters not supported by PCL.</summary>
        /// 2. master ext path  used by PJL
        public XElement MasterExtPC { get; set; } = null;

        /// <summary> extra PC data of each model from cap -2) PC </summary>
        public XElement DeviceCap2PC { get; set; } = null;

        /// <summary>
        /// Default values handed to PTHandler. SetDefaultSets fills it, and GetDevCaps overwrites
        /// it through its out argument when bSetDefault is true.
        /// </summary>
        private Dictionary<string, string> defaultSets = null;
        // flag for Device Capability to PC option set default value
        private bool bSetDefault = false;

        /// <summary>
        /// Chooses plain or RALSATO embedded resources, Base64 or compressed packing of JobExtPT,
        /// and whether constraints are reset to None. It also turns on file logging.
        /// </summary>
        private bool _IsRQueue = true;
        /// <summary>
        /// Gates device-caps application and PTHandler processing in every conversion.
        /// </summary>
        private bool _ShouldApplyJSONCap2PC = true;
        /// <summary>
        /// WriteXmlTolog writes only if this directory already exists; it never creates it.
        /// </summary>
        private string _PTPCLogsDir = @"C:\\Temp";

        /// <summary>
        /// Maps a feature name to option patterns that are exempt from constraint changes. In
        /// setAllConstraintsToDeviceWithSomeExceptions a trailing '*' means a prefix, so every
        /// PageMediaSize option starting with "UserForm" keeps its constraint. setConstraintsToNone
        /// compares values with Equals, so there the entry matches only an option named exactly
        /// "UserForm*".
        /// </summary>
        private NameValueCollection exceptionFeatonOptionSets = new NameValueCollection()
        {
            { "PageMediaSize", "UserForm*" }
        };

        /// <summary>Gets or sets the calculated standard PC for PC->PT conversion.</summary>
        public PrintSchemaCapabilities StandardPCSchema
        {
            // A caller may replace this shared PC. ConvertToStandardPT then reuses it when the
            // status is PTPCInitialized and no PC is passed in.
            get { return stdPCschema; }
            set { stdPCschema = value; }
        }

        /// <summary>Gets or sets the calculated standard PC for PT->PC conversion.</summary>
        public PrintSchemaCapabilities IntermediatePCSchema
        {
            // Read-only; only Initialize fills it.
            get { return intermediatePCschema; }
        }

        public string JobJsonDeviceCaps
        {
            get { return _JobJsonDeviceCaps; }
            // Clearing the applied flag makes the next ConvertToIntermediatePT rebuild the
            // standard PC with the new JSON.
            set { _JobJsonDeviceCaps = value; _bJsonDeviceCapsApplied = false; }
        }

        /// <summary>
        /// Property-bag UI data for the job. When this is empty, ApplyDeviceCapsToStandardPC reads
        /// the JobDevicePropertyBag parameter of the intermediate PT.
        /// </summary>
        private string _DevicePropertyBagUIData = null;

        public string DevicePropertyBagUIData
        {
            get { return _DevicePropertyBagUIData; }
            // Clearing the flag has the same rebuild effect as the JobJsonDeviceCaps setter.
            set { _DevicePropertyBagUIData = value; _bDevicePropertyBagApplied = false; }
        }

        /// <summary>
        /// Product capabilities handed to every PTHandler; set by LoadProductCaps.
        /// </summary>
        private XElement _productCaps;
        /// <summary>
        /// Product default ticket. It becomes the default ticket of the standard PC and the base
        /// extension ticket when no JobExtPT is present. If it is null, ApplyDeviceCapsToStandardPC
        /// parses it from the JobProductDefault parameter.
        /// </summary>
        private XElement _ProductDefaultTicket;
        /// <summary>
        /// User-defined PDL string handed to PTHandler; starts empty, not null.
        /// </summary>
        private string _UserDefinedPDL = string.Empty;

        /// <summary>
        /// Cleared by the DevicePropertyBagUIData setter and set with _bJsonDeviceCapsApplied on
        /// success. Either flag being false triggers a rebuild in ConvertToIntermediatePT.
        /// </summary>
        private bool _bDevicePropertyBagApplied = false;

        /// <summary>
        /// The getter serializes the parsed ticket when there is one, so after
        /// ConvertToIntermediatePT it returns the new intermediate PT rather than the element first
        /// supplied.
        /// </summary>
        public XElement IntermediatePT
        {
            get
            {
                // Before Initialize or the setter has run, the parsed ticket is null and the raw
                // element is returned unchanged.
                if (intermediatePTschema != null)
                {
                    return XElement.Load(GetXmlStream(intermediatePTschema));

                }
                else
                {
                    return intermediatePTelement;
                }
            }
            set
            {
                intermediatePTelement = value;
                // Before Initialize the intermediate PC is still null, so the ticket is then
                // parsed without capabilities.
                intermediatePTschema = loadPrintTicket(intermediatePTelement, intermediatePCschema);
                // Adds the PT to the status: NotInitialized becomes PTInitialized and
                // PCInitialized becomes PTPCInitialized. Other states are left as they are.
                if (initialized == ConverterInitializeStatus.NotInitialized)
                {
                    initialized = ConverterInitializeStatus.PTInitialized;
                }
                else if (initialized == ConverterInitializeStatus.PCInitialized)
                {
                    initialized = ConverterInitializeStatus.PTPCInitialized;
                }
            }
        }

        /// <summary>
        /// Property rules from the device caps, refreshed by each ApplyDeviceCapsToStandardPC call.
        /// ExtractIntPT matches intermediate PT sub-properties against their keys to decide which
        /// stay in the intermediate PT.
        /// </summary>
        private List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> propertySets = null;

        /// <summary>
        /// Only stores the inputs; nothing is parsed until Initialize, so the status starts as
        /// NotInitialized even when both elements are given.
        /// </summary>
        public PTPCConvertLib(
          System.Xml.Linq.XElement currentIntermediateDestinationPT,
          System.Xml.Linq.XElement currentIntermediatePC = null,
          bool IsRQueue = true,
          bool ShouldApplyJSONCap2PC = true,
          bool IsPTPCLoggingEnabled = false,
          string PTPCLogsDir = @"C:\\Temp")
        {
            intermediatePTelement = currentIntermediateDestinationPT;
            intermediatePCelement = currentIntermediatePC;

            // Resets every cached schema and flag, so nothing carries over between converter
            // instances.
            stdPCschema = null;
            intermediatePCschema = null;
            intermediatePTschema = null;
            _JobJsonDeviceCaps = null;
            initialized = ConverterInitializeStatus.NotInitialized;
            bAutoAdjustDictsReady = false;
            bSetDefault = false;

            _bJsonDeviceCapsApplied = false;

            _DevicePropertyBagUIData = null;
            _bDevicePropertyBagApplied = false;

            _IsRQueue = IsRQueue;
            _ShouldApplyJSONCap2PC = ShouldApplyJSONCap2PC;
            _IsPTPCLoggingEnabled = IsPTPCLoggingEnabled;

            // Note that the log path default is a verbatim string, so it holds the doubled
            // backslash as written.
            _PTPCLogsDir = PTPCLogsDir;
        }

        /// <summary>
        /// A non-null argument takes precedence over the embedded resource. A null argument falls
        /// back to the resource. If neither is found, the property keeps whatever value it already
        /// had.
        /// </summary>
        public void Initialize(
          XElement masterExtPT = null,
          XElement masterExtPC = null,
          XElement deviceCap2PC = null)
        {

            // Resources are looked up in the assembly holding this class, not in the caller's
            // assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();

            string[]  resourceNames = assembly.GetManifestResourceNames();
            string sStaticMasterExtPTXmlName = null;
            string sStaticMasterExtPCXmlName = null;
            string sJsonCap2PCXmlName = null;
            
            // Resources are matched by suffix, with the R queue choosing the plain names and other
            // queues the RALSATO names. When several resources match, the last one wins.
            foreach (string resourceName in resourceNames)
            {
                if (_IsRQueue)
                {
                    if (resourceName.EndsWith(MasterExtPTPath))
                    {
                        sStaticMasterExtPTXmlName = resourceName;
                        continue;
                    }
                }
                else
                {
                    if (resourceName.EndsWith(RALSATOMasterExtPTPath))
                    {
                        sStaticMasterExtPTXmlName = resourceName;
                        continue;
                    }
                }

                if (_IsRQueue)
                {
                    if (resourceName.EndsWith(MasterExtPCPath))
                    {
                        sStaticMasterExtPCXmlName = resourceName;
                        continue;
                    }
                }
                else
                {
                    if (resourceName.EndsWith(RALSATOMasterExtPCPath))
                    {
                        sStaticMasterExtPCXmlName = resourceName;
                        continue;
                    }
                }

                if (_IsRQueue)
                {
                    if (resourceName.EndsWith(JsonCap2PCPath))
                    {
                        sJsonCap2PCXmlName = resourceName;
                        continue;
                    }
                }
                else if (resourceName.EndsWith(RALSATOJsonCap2PCPath))
                {
                    sJsonCap2PCXmlName = resourceName;
                    continue;
                }

            }

            // A caller-supplied master PT is used as is; the resource is not read.
            if (masterExtPT != null)
            {
                MasterExtPT = masterExtPT;

            }
            else if (!string.IsNullOrEmpty(sStaticMasterExtPTXmlName))
            {
                using (Stream PT_stream = assembly.GetManifestResourceStream(sStaticMasterExtPTXmlName))
                {
                    // Load errors are swallowed and the property is set to null.
                    // loadPrintCapabilities and loadPrintTicket then return null for it in later
                    // conversions.
                    try
                    {
                        if (PT_stream != null)
                        {
                            MasterExtPT = XElement.Load(PT_stream);
                        }
                    }
                    catch
                    {
                        MasterExtPT = null;
                    }
                }
            }

            if (masterExtPC != null)
            {
                MasterExtPC = masterExtPC;

            }
            else if (!string.IsNullOrEmpty(sStaticMasterExtPCXmlName))
            {
                // Same fallback and error rule as the master PT.
                using (Stream PC_stream = assembly.GetManifestResourceStream(sStaticMasterExtPCXmlName))
                {
                    try
                    {
                        if (PC_stream != null)
                        {
                            MasterExtPC = XElement.Load(PC_stream);
                        }
                    }
                    catch
                    {
                        MasterExtPC = null;
                    }
                }
            }

            if (deviceCap2PC != null)
                DeviceCap2PC = deviceCap2PC;
            else
            {
                if (!string.IsNullOrEmpty(sJsonCap2PCXmlName))
                {
                    // Same fallback and error rule. A null DeviceCap2PC is then handed to
                    // DeviceCapabilities.
                    using (Stream cap2PC_stream = assembly.GetManifestResourceStream(sJsonCap2PCXmlName))
                    {
                        try
                        {
                            if (cap2PC_stream != null)
                            {
                                DeviceCap2PC = XElement.Load(cap2PC_stream);
                            }
                        }
                        catch
                        {
                            DeviceCap2PC = null;
                        }
                    }
                }
             }

            // On the R queue every intermediate PC option is marked Device-constrained, except
            // PageMediaSize options starting with "UserForm".
            if (intermediatePCelement != null)
            {
                intermediatePCschema = loadPrintCapabilities(intermediatePCelement);
                if ( _IsRQueue )
                    setAllConstraintsToDeviceWithSomeExceptions(intermediatePCschema, exceptionFeatonOptionSets);
            }

            // The PT is parsed against the PC when one is available. With both present the status
            // becomes PTPCInitialized, with only a PT it becomes PTInitialized, and with only a PC
            // it becomes PCInitialized. With neither, the status is unchanged.
            if (intermediatePTelement != null)
            {
                if (intermediatePCschema != null)
                {
                    intermediatePTschema = loadPrintTicket(intermediatePTelement, intermediatePCschema);
                    initialized = ConverterInitializeStatus.PTPCInitialized;
                }
                else
                {
                    intermediatePTschema = loadPrintTicket(intermediatePTelement);
                    initialized = ConverterInitializeStatus.PTInitialized;
                }
            }
            else if (intermediatePCelement != null)
            {
                initialized = ConverterInitializeStatus.PCInitialized;
            }
        }
        /// <summary>Converts the initial IntermediatePT into a new PC for PC->PT conversion.</summary>
        /// <returns>New standard PC produced from the intermediate PC.</returns>
        //-----------------------------------------------------------------------------
        public XElement ConvertToStandardPC(string strJsonDevCaps = null, string strDevicePropertyBagUIData = null, bool refreshDevCapFromTicket = false)
        {
            // Builds the standard PC: it clones the intermediate PC, adds the options of the
            // master extension PC that it does not already have, and then applies the device caps.
            // The result is kept in stdPCschema for ConvertToStandardPT and
            // ConvertToIntermediatePT to reuse.
            PrintSchemaCapabilities masterExtPCSchema = null;

            // Both documents are needed, because the merge clones the intermediate PC.
            if ( initialized != ConverterInitializeStatus.PTPCInitialized) 
            {   // Check for initialized intermediate PT and PC
                // Converter is not initialized with both Intermediate PT and PC
                return null;
            }
            // Clearing the caches makes ApplyDeviceCapsToStandardPC reread the caps, the property
            // bag and the product default from the intermediate PT parameters. Non-empty arguments
            // then override those cleared values.
            if (refreshDevCapFromTicket)
            {
                _JobJsonDeviceCaps = null;
                _DevicePropertyBagUIData = null;
                _ProductDefaultTicket = null;
            }

            // A null or empty argument keeps the cached value, so earlier JSON stays in effect.
            if (!string.IsNullOrEmpty(strJsonDevCaps))
                _JobJsonDeviceCaps = strJsonDevCaps;

            if (!string.IsNullOrEmpty(strDevicePropertyBagUIData))
                _DevicePropertyBagUIData = strDevicePropertyBagUIData;

            // generate a device master extended PC
            masterExtPCSchema = loadPrintCapabilities(MasterExtPC);

            // reset all constrainted value to none
            if (_IsRQueue)
                setConstraintsToNone(masterExtPCSchema, exceptionFeatonOptionSets);

            // combine the device and the other extended schema into a combined PC schema                
            stdPCschema = intermediatePCschema.Clone() as PrintSchemaCapabilities;

            // The merge status gates the device-caps step below. A failed merge still returns a
            // PC, but one without device caps.
            TicketOperationResult status = stdPCschema.MergeFrom(masterExtPCSchema, TickeReplaceMode.AddNotExistionOption);

            // for JobJson and JSON-CAP-2PC mapping
            if (_ShouldApplyJSONCap2PC && (!_IsRQueue))
            {
                // For non-R queues the whole merged PC is marked Device-constrained, with the
                // UserForm exception. The R queue did this only on the intermediate PC in
                // Initialize.
                setAllConstraintsToDeviceWithSomeExceptions(stdPCschema, exceptionFeatonOptionSets);
            }

            // Modify and consume DeviceCapabilities JSON data at this point
            if ((status == TicketOperationResult.Success) && (_ShouldApplyJSONCap2PC))
            {
                ApplyDeviceCapsToStandardPC();
            }

            // Return the resulting Standard PC as an XElement 
            return XElement.Load(GetXmlStream(stdPCschema));
        }

        public XElement ConvertToStandardPC(string strJsonDevCaps, bool refreshDevCapFromTicket)
        {
            return ConvertToStandardPC(strJsonDevCaps, null, refreshDevCapFromTicket);
        }

        public XElement ConvertToStandardPC(bool refreshDevCapFromTicket)
        {
            return ConvertToStandardPC(null, null, refreshDevCapFromTicket);
        }

        /// <summary>
        /// Builds the standard PT. It picks or builds a standard PC, unpacks the job extension
        /// ticket from JobExtPT or falls back to default extension tickets, merges that into a
        /// clone of the intermediate PT, and then lets PTHandler adjust the ticket from device
        /// caps. Returns null when the status does not allow it.
        /// </summary>
        public XElement ConvertToStandardPT(string strJsonDevCaps, string strDevicePropertyBagUIData = null, XElement currentStandardPC = null)
        {

            XElement jobExtraPTele = null;
            PrintSchemaTicket stdPTschema = null;
            bool bNeedPTPC = false;

            if (initialized == ConverterInitializeStatus.NotInitialized)
            {   // Check for initialized intermediate PT and PC
                // Converter is not initialized with PT
                return null;
            }

            if (!string.IsNullOrEmpty(strJsonDevCaps))
                _JobJsonDeviceCaps = strJsonDevCaps;

            if (!string.IsNullOrEmpty(strDevicePropertyBagUIData))
                _DevicePropertyBagUIData = strDevicePropertyBagUIData;

            // A caller-supplied standard PC replaces the shared one. Its default ticket is the
            // product default, which is null when none is known.
            if (currentStandardPC != null)
            {
                stdPCschema = loadPrintCapabilities(currentStandardPC);
                stdPCschema.SetDefaultTicket(loadPrintTicket(_ProductDefaultTicket));
            }
            else
            {
                // A PC-only converter has no intermediate PT to convert.
                if (initialized == ConverterInitializeStatus.PCInitialized)
                {
                    return null;
                }
                else if (initialized == ConverterInitializeStatus.PTInitialized || stdPCschema == null)
                {
                    stdPCschema = loadPrintCapabilities(MasterExtPC);  //generate full stdPC
                    setConstraintsToNone(stdPCschema, exceptionFeatonOptionSets);
                    ApplyDeviceCapsToStandardPC();
                    bNeedPTPC = true;
                }
            }

            //get job extension pt (print ticket) keep ext pt logic
            string strJobExtraPT =
                (string)intermediatePTschema.GetParameterInit("JobExtPT")?.GetValue();
            // JobExtPT holds the standard-PT remainder packed by ConvertToIntermediatePT: Base64
            // UTF-8 on the R queue, StringCompressor output elsewhere. Any decode or parse failure
            // falls back to the default extension tickets, as if the parameter were absent.
            PrintSchemaTicket JobExtraPTScheme = null;
            if (!string.IsNullOrEmpty(strJobExtraPT))
            {
                try
                {
                    if (_IsRQueue)
                    {
                        jobExtraPTele = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(strJobExtraPT)));
                    }
                    else
                    {
                        jobExtraPTele = XElement.Parse(StringCompressor.DecompressString(strJobExtraPT));
                    }
                }
                catch (XmlException)
                {
                    jobExtraPTele = null;
                }
                catch (Exception)
                {
                    jobExtraPTele = null;
                }
            }
            else
                jobExtraPTele = null;

            XElement stdPCele = XElement.Load(GetXmlStream(stdPCschema));
            // Writes a copy to the log directory only when logging applies; it has no effect on
            // the result.
            WriteXmlTolog(stdPCele, "ConvertedStandardPC.xml");
            // With no job extension ticket, the product default ticket is merged with the master
            // extension PT in NonReplace mode. Without a product default, the master extension PT
            // alone is used.
            if (jobExtraPTele == null)
            {// no job ex pt & jobjson
                if(_ProductDefaultTicket !=null)
                {
                    JobExtraPTScheme = loadPrintTicket(_ProductDefaultTicket);
                    JobExtraPTScheme.MergeFrom(loadPrintTicket(MasterExtPT), TickeReplaceMode.NonReplace);
                }
                else
                    JobExtraPTScheme = loadPrintTicket(MasterExtPT); // default ext pt
            }
            else
            {
                JobExtraPTScheme = loadPrintTicket(jobExtraPTele);
            }

            // Works on a clone so that intermediatePTschema stays unchanged for later calls. The
            // packed JobExtPT is removed from the result so it does not appear in the standard PT.
            stdPTschema = intermediatePTschema.Clone() as PrintSchemaTicket;
            stdPTschema.InitializeWithPC(stdPCschema);
            stdPTschema.MergeFrom(JobExtraPTScheme, TickeReplaceMode.NonReplace); // generate standard standard PT ticket
            stdPTschema.RemoveParameterInit("JobExtPT");

            //add Device capaiblility to PC here for JobJson 2 PC mapping
            if (_ShouldApplyJSONCap2PC)
            {
                // The handler receives the shared default, auto-adjust and property sets that
                // ApplyDeviceCapsToStandardPC or the Set methods filled.
                PTHandler PHandle = new PTHandler(stdPTschema, stdPCschema, _productCaps, _UserDefinedPDL, _JobJsonDeviceCaps, _IsRQueue);
                PHandle.InitializeHandlingSet(autoAdjustmentSets, defaultSets, propertySets);
                PHandle.HandlingByJsonCap2PC(bSetDefault, bAutoAdjustDictsReady, true);
                PHandle.HandlingInStdPT();
                // Filter-context handling runs only when the standard PC was built in this call
                // from the master extension PC.
                if (bNeedPTPC)
                {
                    PHandle.HandlingInFilterContext(); // For Fixing Bug@119280
                    PCHandler CHandle = new PCHandler(stdPTschema, stdPCschema);
                    CHandle.HandlingInFilterContext();
                }
            }

            stdPTschema.ValidatePrintTicket();

            // The standard PT is returned; stdPCschema remains available for
            // ConvertToIntermediatePT.
            return XElement.Load(GetXmlStream(stdPTschema)); // return standard PT here
        }

        public XElement ConvertToStandardPT(string strJsonDevCaps, XElement currentStandardPC)
        {
            return ConvertToStandardPT(strJsonDevCaps, null, currentStandardPC);
        }

        public XElement ConvertToStandardPT(XElement currentStandardPC = null)
        {
            return ConvertToStandardPT(null, null, currentStandardPC);
        }
        /// <summary>
        /// A null or empty list is ignored, so the earlier sets and the ready flag stay as they
        /// were.
        /// </summary>
        public void SetAutoAdjustmentSets(List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> adjustSets)
        {
            if (adjustSets != null)
                if (adjustSets.Count > 0)
                {
                    autoAdjustmentSets = adjustSets;
                    bAutoAdjustDictsReady = true;
                }
        }

        /// <summary>
        /// A null or empty dictionary is ignored; otherwise it also turns on bSetDefault, which
        /// selects GetDevCaps in ApplyDeviceCapsToStandardPC.
        /// </summary>
        public void SetDefaultSets(Dictionary<string, string> defSets)
        {
            if (defSets != null)
                if (defSets.Count > 0)
                {
                    defaultSets = defSets;
                    bSetDefault = true;
                }
        }

        /// <summary>
        /// Converts the standard PT into a new Intermediate PT for PT->PC conversion.
        /// </summary>
        /// <returns>New intermediate PT produced from the standard PT.</returns>
        public XElement ConvertToIntermediatePT(XElement currentStandardPT)
        {
            // Reverses ConvertToStandardPT. It parses the standard PT, rebuilds the standard PC if
            // the device caps are stale, and splits the ticket with ExtractIntPT. Everything the
            // intermediate PC does not cover is packed into a JobExtPT parameter of the result,
            // which also becomes the new intermediatePTschema.
            XElement outputPT = null;
            PTHandler PHandle = null;

            // A standard PC has to come from a PC-initialized converter.
            if (initialized == ConverterInitializeStatus.NotInitialized || initialized == ConverterInitializeStatus.PTInitialized)
            {   // Check for initialized standard PT and PC
                // Converter is not initialized with standard PT
                return null;
            }

            // A null input makes the method return null.
            if (currentStandardPT != null)
            {
                PrintSchemaTicket stdPT = loadPrintTicket(currentStandardPT, stdPCschema);

                // 2015/12/01 [TEMPORARY FIX], for fixing some pc constrained value mismatch with feature and option value
                if (stdPT.Features.ContainsKey("PageMediaSize"))
                {
                    // If the selected PageMediaSize is a UserForm option that the standard PC does
                    // not list, PCHandler filters the ticket and the ticket is reinitialized
                    // against the PC. For example, a selected "UserForm5" absent from the PC
                    // options triggers this; an option the PC lists skips it.
                    string strOpt = stdPT.Features["PageMediaSize"]?.SelectedOption?.Name;
                    if (!string.IsNullOrEmpty(strOpt))
                    {
                        if (strOpt.StartsWith("UserForm"))
                        {
                            if (stdPCschema.Features.ContainsKey("PageMediaSize"))
                            {
                                if (stdPCschema.Features["PageMediaSize"]?.Options != null)
                                {
                                    if (!stdPCschema.Features["PageMediaSize"].Options.Any(opt => opt.Name == strOpt))
                                    {
                                        PCHandler CHandle = new PCHandler(stdPT, stdPCschema);
                                        CHandle.HandlingInFilterContext();
                                        stdPT.InitializeWithPC(stdPCschema);
                                    }
                                }
                            }
                        }
                    }
                }

                //Load Device Capabilities and Device Property Bag data from Job 
                //Propate DevCaps to Device 
                if (_ShouldApplyJSONCap2PC)
                {
                    // The PC is rebuilt from the master extension PC whenever either input was
                    // changed through its property setter, or no PC exists yet. The ticket is then
                    // reinitialized against the new PC.
                    if (!_bJsonDeviceCapsApplied || !_bDevicePropertyBagApplied || stdPCschema == null)
                    {
                        stdPCschema = loadPrintCapabilities(MasterExtPC);
                        setConstraintsToNone(stdPCschema, exceptionFeatonOptionSets);
                        ApplyDeviceCapsToStandardPC();
                        stdPT.InitializeWithPC(stdPCschema);
                    }

                    // This handler is built on stdPT without a PC, and it is used again further
                    // down.
                    PHandle = new PTHandler(stdPT, _productCaps, _UserDefinedPDL, _JobJsonDeviceCaps, _IsRQueue);
                    PHandle.InitializeHandlingSet(autoAdjustmentSets, defaultSets, propertySets);
                    PHandle.HandlingByJsonCap2PC(bSetDefault, bAutoAdjustDictsReady, false);
                }

                stdPT.ValidatePrintTicket();

                // The following should be the reverse of PCtoPT() above
                //   1) Create new PC that contains the differences between the STANDARD PC and the ORIGINAL DEVICE extension PC
                PrintSchemaTicket JobExtraPT =
                  ExtractIntPT(stdPT, intermediatePCschema, propertySets);

                // ExtractIntPT also strips stdPT: afterwards stdPT holds only the features and
                // parameters the intermediate PC does not cover, plus the properties handled
                // there. That remainder is what gets packed.
                if (JobExtraPT != null)
                {
                    //   2) Append orig STANDARD PT parameters into the output PT
                    //   3) Return that new resulting PT

                    // Ensure that json data is back in ticket features as it may have been stripped away so user can not see what json data is sent to device at Device Capabilities Dialog
                    if (_ShouldApplyJSONCap2PC)
                        PHandle.HandlingByJsonCap2PC(false, false, true);

                    // Insert Extra PT Paramater
                    // The previous JobExtPT is dropped before the ticket is packed, so an old
                    // packed ticket is never nested inside the new one.
                    stdPT.RemoveParameterInit("JobExtPT"); // remove job ext pt width msxps, due to *DoTicketConcatenation MSXPS not support
                    // Packed as Base64 of UTF-8 bytes on the R queue and through StringCompressor
                    // elsewhere; ConvertToStandardPT undoes exactly this.
                    string JobExtPT = string.Empty;
                    if (_IsRQueue)
                    {
                        JobExtPT = Convert.ToBase64String(GetBytes(stdPT.XmlNode.OuterXml));
                    }
                    else
                    {
                        JobExtPT = StringCompressor.CompressString(stdPT.XmlNode.OuterXml);
                    }
                    IPrintSchemaParameter param =
                      PrintSchemaParameter.CreateParameterInit("JobExtPT", "ns0000", "http://schemas.hp.com/ptpc/2006/1",
                                                               typeof(string), JobExtPT);
                    JobExtraPT.AddParameterInit("JobExtPT", param);

                    // Storing the result means the next ConvertToStandardPT and the IntermediatePT
                    // getter see the new JobExtPT.
                    intermediatePTschema = JobExtraPT;
                    outputPT = XElement.Load(GetXmlStream(JobExtraPT));
                }
            }
            return outputPT;
        }

        /// <summary>
        /// UTF-8 bytes without a byte-order mark; the counterpart of the Encoding.UTF8.GetString
        /// decode in ConvertToStandardPT.
        /// </summary>
        private byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Applies device caps to stdPCschema. Each source uses the cached value first and falls
        /// back to the matching intermediate PT parameter. Returns the result of the
        /// DeviceCapabilities query. The features, parameters and options are updated whatever the
        /// result, but the applied flags are set only on success.
        /// </summary>
        internal bool ApplyDeviceCapsToStandardPC()
        {
            bool retValue = false;
            string strDevCapJsonUIData = null;

            if (!string.IsNullOrEmpty(_JobJsonDeviceCaps))
                strDevCapJsonUIData = _JobJsonDeviceCaps;
            else
                strDevCapJsonUIData = (string)intermediatePTschema?.GetParameterInit("JobJsonDeviceCaps")?.GetValue();

            string strDevicePropertyBagUIData = null;
            if (!string.IsNullOrEmpty (_DevicePropertyBagUIData))
                strDevicePropertyBagUIData = _DevicePropertyBagUIData;
            else
                strDevicePropertyBagUIData = (string)intermediatePTschema?.GetParameterInit("JobDevicePropertyBag")?.GetValue();

            // The product default is parsed only while none is cached. Invalid XML leaves it null.
            if (_ProductDefaultTicket == null)
            {
                string strJobProductDefault =
                (string)intermediatePTschema?.GetParameterInit("JobProductDefault")?.GetValue();
                if (!string.IsNullOrEmpty(strJobProductDefault))
                {
                    try
                    {
                        _ProductDefaultTicket = XElement.Parse(strJobProductDefault);
                    }
                    catch
                    {
                        _ProductDefaultTicket = null;
                    }
                }

            }


            // DeviceCap2PC maps the JSON and property-bag data onto PC features, options and
            // parameters.
            DeviceCapabilities deviceCaps = new DeviceCapabilities(DeviceCap2PC);
            deviceCaps.Initialize(strDevCapJsonUIData, strDevicePropertyBagUIData);

            NameValueCollection enabledFeatureSets = null;
            List<KeyValuePair<string, KeyValuePair<string, string>>> paramSets = null;
            List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> optionSets = null;
            List<KeyValuePair<string, KeyValuePair<string, string>>> autoAdjustSets = null;
            // When bSetDefault is true, GetDevCaps also outputs default sets, which overwrite the
            // defaultSets field. Both calls overwrite propertySets.
            if (bSetDefault)
            {
                retValue = deviceCaps.GetDevCaps(out enabledFeatureSets, out paramSets, out optionSets, out propertySets, out defaultSets, out autoAdjustSets);
            }
            else
            {
                retValue = deviceCaps.GetDevCaps2(out enabledFeatureSets, out paramSets, out optionSets, out propertySets, out autoAdjustSets);
            }

            // This call also resets the default ticket of stdPCschema from _ProductDefaultTicket.
            setFeatuesAndParamsByDevCaps(enabledFeatureSets, paramSets, optionSets);

            // The auto-adjust rules are replaced only on success with a non-empty set. The ready
            // flag then takes the return value of GetAutoAdjustSet.
            if (retValue && (autoAdjustSets != null))
            {
                if (autoAdjustSets.Count > 0)
                    bAutoAdjustDictsReady = deviceCaps.GetAutoAdjustSet(autoAdjustSets, out autoAdjustmentSets);
            }

            if (retValue)
            {
                _bJsonDeviceCapsApplied = true;
                _bDevicePropertyBagApplied = true;
            }

            return retValue;
        }

        /// <summary>
        /// Splits stdPT into two tickets. The returned clone keeps the features and parameters the
        /// intermediate caps define, and stdPT keeps the rest. A known feature that has
        /// sub-features stays in both. Properties are divided by the propertySets rules.
        /// </summary>
        internal PrintSchemaTicket ExtractIntPT(
          PrintSchemaTicket stdPT,
          PrintSchemaCapabilities intCaps,
          List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> propertySets)
        {
            PrintSchemaTicket intPT = stdPT.Clone() as PrintSchemaTicket;

            List<string> Removables = new List<string>();

            //Remove out of scope features
            foreach (KeyValuePair<string, PrintSchemaTicketFeature> feat in stdPT.Features)
            {
                // Removal from stdPT is deferred to a list because stdPT.Features is being
                // enumerated. Removal from the clone is immediate, since the clone is a separate
                // ticket.
                if (intCaps.GetFeatureWithoutPrefix(feat.Key) != null)
                {
                    if (!feat.Value.HasSubFeatures())
                    {
                        Removables.Add(feat.Key);
                    }
                }
                else
                {
                    intPT.RemoveFeature(feat.Key);
                }
            }

            if (Removables.Count > 0)
            {
                foreach (string key in Removables)
                {
                    stdPT.RemoveFeature(key);
                }
            }

            //Remove out of scope paragameters

            List<string> RemovableParams = new List<string>();
            // The same split for parameters: an unknown parameter leaves the clone, and a known
            // one leaves stdPT after the loop.
            foreach (KeyValuePair<string, PrintSchemaParameter> param in stdPT.Parameters)
            {
                if (intCaps.GetParameterDef(param.Key) == null)
                {
                    intPT.RemoveParameterInit(param.Key);
                }
                else
                {
                    RemovableParams.Add(param.Key);
                }
            }
            if (RemovableParams.Count > 0)
            {
                foreach (string key in RemovableParams)
                {
                    stdPT.RemoveParameterInit(key);
                }
            }
            // removing properties if propertysets is matched
            Dictionary<string, PrintSchemaProperty> props = intPT.Properties;
            // Properties of the clone are checked; when properties are removed from the clone,
            // that happens after the loop, not while intPT.Properties is being enumerated.
            if (props != null)
            {
                List<KeyValuePair<string, string>> propsKeyValue = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, PrintSchemaProperty> property in props)
                {
                    // Key "A:B" gives parent A and property B; a key without ':' gives only a
                    // property name and a null parent.
                    string[] propsname = property.Key.Split(':');
                    string propName = null;
                    string parentPropName = null;
                    if (propsname.Length > 1)
                    {
                        parentPropName = propsname[0];
                        propName = propsname[1];
                    }
                    else
                    {
                        propName = propsname[0];
                    }

                    // A property matches when a propertySets key ends with ":" plus the parent
                    // name and the inner key is empty or ends with ":" plus the property name. For
                    // example, parent "P" and name "Q" match the key "x:P" with inner key "y:Q".
                    bool isMatched =
                      propertySets == null ?
                        false :
                        propertySets.Any(x =>
                                          x.Key.EndsWith(":" + parentPropName) &&
                                          (string.IsNullOrEmpty(x.Value.Key) || x.Value.Key.EndsWith(":" + propName)));

                    // An unmatched sub-property is dropped from stdPT, together with its parent
                    // once that parent has no sub-properties left.
                    if ((property.Value.Parent != null) && (!isMatched))
                    {
                        stdPT.RemoveSubProperty(parentPropName, propName);
                        PrintSchemaProperty parent = stdPT.GetProperty(parentPropName, null) as PrintSchemaProperty;
                        if (parent != null)
                        {
                            if (!parent.HasSubProperties())
                            {
                                stdPT.RemoveProperty(parentPropName);
                            }
                        }
                    }

                    // A matched sub-property with a parent is queued for removal from the clone,
                    // so it leaves the intermediate PT and stays only in stdPT.
                    if (((!string.IsNullOrEmpty(parentPropName)) && (propertySets != null) && (propertySets.Count > 0)) && isMatched)
                    {
                        propsKeyValue.Add(new KeyValuePair<string, string>(parentPropName, propName));
                    }
                }

                if (propsKeyValue.Count > 0)
                {
                    foreach (KeyValuePair<string, string> keydata in propsKeyValue)
                    {
                        intPT.RemoveSubProperty(keydata.Key, keydata.Value);
                        PrintSchemaProperty intparenttProp = intPT.GetProperty(keydata.Key, null) as PrintSchemaProperty;
                        if (intparenttProp != null)
                        {
                            if (!intparenttProp.HasSubProperties())
                            {
                                intPT.RemoveProperty(keydata.Key);
                            }
                        }
                    }
                }
            }

            return intPT;
        }

        /// <summary>
        /// Serializes a schema element through XmlDocument, adding a version 1.0 UTF-8 declaration
        /// when there is none. The text is re-encoded as UTF-8 into a new MemoryStream at position
        /// 0 that callers pass to XElement.Load.
        /// </summary>
        internal Stream GetXmlStream(IPrintSchemaElement fElement)
        {
            string s;
            XmlDocument doc = new XmlDocument();
            doc.Load(fElement.GetReadStream());

            if (doc.ChildNodes.OfType<XmlDeclaration>().FirstOrDefault() == null)
            {
                XmlDeclaration xmlDecl = doc.CreateXmlDeclaration("1.0", null, null);
                xmlDecl.Encoding = "UTF-8";
                XmlElement root = doc.DocumentElement;
                doc.InsertBefore(xmlDecl, root);
            }

            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xw);
                    xw.Flush();
                    s = sw.GetStringBuilder().ToString();
                }
            }

            return new MemoryStream(new UTF8Encoding(true).GetBytes(s));
        }

        /// <summary>
        /// A null element gives a null ticket. A null baseCap is also passed to InitializeWithPC.
        /// </summary>
        internal PrintSchemaTicket loadPrintTicket(XElement ptEle, PrintSchemaCapabilities baseCap = null)
        {
            PrintSchemaTicket retTicket = null;

            if (ptEle != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(ptEle.CreateReader());
                retTicket = new PrintSchemaTicket(doc.DocumentElement, null);
                retTicket.InitializeWithPC(baseCap);
            }

            return retTicket;
        }

        /// <summary>
        /// A null element gives null, which the constraint and device-caps helpers treat as nothing
        /// to do.
        /// </summary>
        internal PrintSchemaCapabilities loadPrintCapabilities(XElement pcEle)
        {
            PrintSchemaCapabilities retCap = null;

            if (pcEle != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(pcEle.CreateReader());
                retCap = new PrintSchemaCapabilities(doc.DocumentElement);
            }

            return retCap;
        }

        /// <summary>
        /// Marks every option Device-constrained, except features whose first exception value is ""
        /// and options that match an exception exactly or by '*' prefix. With the default list,
        /// PageMediaSize "UserForm3" is skipped and "ISOA4" becomes Device.
        /// </summary>
        internal void
          setAllConstraintsToDeviceWithSomeExceptions(
          PrintSchemaCapabilities pcSchema,
          NameValueCollection exceptionSets = null)
        {

            // A null argument falls back to the field's PageMediaSize exception.
            if (exceptionSets == null)
            {
                exceptionSets = exceptionFeatonOptionSets;
            }

            if (pcSchema != null)
            {
                foreach (KeyValuePair<string, PrintSchemaCapabilitiesFeature> feature in pcSchema.Features)
                {
                    PrintSchemaCapabilitiesFeature feat = feature.Value;
                    string[] exceptionOptions = null;

                    // check whether it is in exception list
                    if (Array.Exists(exceptionSets.AllKeys, exFeature => exFeature.Equals(feature.Key)))
                    {
                        // set to none constraints excepts given options
                        exceptionOptions = exceptionSets.GetValues(feature.Key);
                        if (exceptionOptions != null)
                        {
                            // A feature listed with an empty first value is skipped entirely.
                            if (exceptionOptions[0] == "")
                            {   // all options are exception ones
                                continue;
                            }
                        }
                    }

                    var options = feat.GetOptions() as PrintSchemaOptionsCollection;

                    List<string> exceptionOptionStarts = new List<string>();
                    if (exceptionOptions != null)
                    {
                        if (Array.Exists(exceptionOptions, (string exOpt) => { return exOpt.EndsWith("*"); }))
                        {
                            // Each pattern ending in '*' is stored without its stars as a prefix;
                            // "UserForm*" becomes "UserForm".
                            foreach (string exOpt in Array.FindAll(exceptionOptions, opt => opt.EndsWith("*")))
                            {
                                exceptionOptionStarts.Add(exOpt.TrimEnd(new char[] { '*' }));
                            }
                        }
                    }

                    foreach (IPrintSchemaOption option in options)
                    {
                        PrintSchemaOption schemaOption = option as PrintSchemaOption;

                        if (exceptionOptionStarts.Count() > 0)
                        {
                            if (exceptionOptionStarts.Exists((string exOpt) => { return option.Name.StartsWith(exOpt); }))
                                continue;
                        }

                        // Exact names are checked as well, so an exception without '*' protects
                        // only that single option.
                        if (exceptionOptions != null && Array.Exists(exceptionOptions, (string exOpt) => { return exOpt.Equals(option.Name); }))
                            continue;

                        schemaOption.Constrained = PrintSchemaConstrainedSetting.Device;
                    }
                }
            }
        }

        /// <summary>
        /// Sets constraints to None only for features named in the list. An empty first value means
        /// all options of that feature, otherwise only options named exactly.
        /// </summary>
        internal void setConstraintsToNone(PrintSchemaCapabilities pcSchema, NameValueCollection NoneList = null)
        {
            if (NoneList == null)
            {
                NoneList = exceptionFeatonOptionSets;
            }
            if (pcSchema != null)
            {
                foreach (KeyValuePair<string, PrintSchemaCapabilitiesFeature> feature in pcSchema.Features)
                {
                    PrintSchemaCapabilitiesFeature feat = feature.Value;
                    string[] options = null;
                    if (Array.Exists(NoneList.AllKeys, exFeature => exFeature.Equals(feature.Key)))
                    {
                        // set to none constraints
                        options = NoneList.GetValues(feature.Key);
                        if (options != null)
                        {
                            // "" means the whole feature, so the name filter below is turned off
                            // by setting options to null.
                            if (options[0] == "")
                            {   // all options use none constraint
                                options = null;
                            }
                        }

                        var currentOptions = feat.GetOptions() as PrintSchemaOptionsCollection;

                        foreach (IPrintSchemaOption opt in currentOptions)
                        {
                            PrintSchemaOption pso = opt as PrintSchemaOption;
                            if (options == null)
                            {
                                //update constraint to None
                                pso.Constrained = PrintSchemaConstrainedSetting.None;
                            }
                            else if (Array.Exists(options, (string exOpt) => { return exOpt.Equals(opt.Name); }))
                            {
                                //update constraint to None
                                pso.Constrained = PrintSchemaConstrainedSetting.None;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Updates stdPCschema from the device caps; it does nothing when no standard PC exists.
        /// Features or options not found in the PC are skipped.
        /// </summary>
        internal void
          setFeatuesAndParamsByDevCaps(
          NameValueCollection enabledFeatureSets,
          List<KeyValuePair<string, KeyValuePair<string, string>>> paramSets,
          List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> optionPropertySets)
        {
            if (stdPCschema != null)
            {
                // update features
                if (enabledFeatureSets != null)
                {
                    foreach (string feature in enabledFeatureSets)
                    {
                        PrintSchemaCapabilitiesFeature featureObj =
                          stdPCschema.GetFeatureWithoutPrefix(feature) as PrintSchemaCapabilitiesFeature;

                        if (featureObj != null)
                        {
                            string[] values = enabledFeatureSets.GetValues(feature);
                            if (values != null)
                            {
                                // A null first value frees every option of the feature; otherwise
                                // only the listed options are set to None.
                                if (values[0] == null)
                                {
                                    //update all option to none
                                    var currentOptions = featureObj.GetOptions() as PrintSchemaOptionsCollection;

                                    foreach (IPrintSchemaOption opt in currentOptions)
                                    {
                                        PrintSchemaOption pso = opt as PrintSchemaOption;
                                        //update constraint to None
                                        pso.Constrained = PrintSchemaConstrainedSetting.None;
                                    }
                                    continue;// break from this String[] values scope
                                }

                                foreach (string value in values)
                                {
                                    PrintSchemaOption optionObj = featureObj.GetOptionWithoutPrefix(value) as PrintSchemaOption;
                                    if (optionObj != null)
                                    {
                                        //update constraint to None
                                        optionObj.Constrained = PrintSchemaConstrainedSetting.None;
                                    }

                                }
                            }
                        }
                    }
                }
                // Each entry names a PC parameter and a property name/value pair, which is set in
                // the print-schema keywords namespace.
                if (paramSets != null)
                {
                    // update PrintCapabilities parameter
                    foreach (KeyValuePair<string, KeyValuePair<string, string>> param in paramSets)
                    {
                        var paraToSet = stdPCschema.GetParameterDef(param.Key) as PrintSchemaParameter;
                        if (paraToSet != null)
                        {
                            var subParam = param.Value;
                            paraToSet.SetProperty(subParam.Key, subParam.Value,"http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");

                        }
                    }
                }

                // Keys have the form "Feature/Option" and are skipped when they contain no '/'. A
                // "psk:" property prefix selects the print-schema keywords namespace; any other
                // prefix, or none, selects the ns0000 namespace.
                if (optionPropertySets != null)
                {
                    foreach (KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>> optPropSet in optionPropertySets)
                    {
                        string featName = null;
                        string optName = null;
                        string[] ketData = optPropSet.Key.Split('/');
                        if (ketData.Length > 1)
                        {
                            featName = ketData[0];
                            optName = ketData[1];
                            PrintSchemaCapabilitiesFeature featureObj =
                              stdPCschema.GetFeatureWithoutPrefix(featName) as PrintSchemaCapabilitiesFeature;
                            {
                                if (featureObj != null)
                                {
                                    PrintSchemaOption optionObj =
                                      featureObj.GetOptionWithoutPrefix(optName) as PrintSchemaOption;
                                    if (optionObj != null)
                                    {
                                        var optPropPair = optPropSet.Value;
                                        var prop = optPropPair.Value;
                                        string propValueType = prop.Key;
                                        string propValue = prop.Value;

                                        string propNames = null;
                                        string propPrefix = null;
                                        // For example, "psk:P" creates property P in the keywords
                                        // namespace, while "x:P" or "P" creates P in the ns0000
                                        // namespace.
                                        string[] names = optPropPair.Key.Split(':');
                                        if (names.Length > 1)
                                        {
                                            propPrefix = names[0];
                                            propNames = names[1];
                                        }
                                        else
                                        {
                                            propNames = names[0];
                                        }
                                        PrintSchemaProperty consProp = null;
                                        if ((!string.IsNullOrEmpty(propPrefix)) && (propPrefix == "psk"))
                                        {
                                            consProp = PrintSchemaProperty.CreateProperty(propNames, "psk", "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords", propValueType, propValue);
                                        }
                                        else
                                        {
                                            consProp = PrintSchemaProperty.CreateProperty(propNames, "ns0000", "http://schemas.hp.com/ptpc/2006/1", propValueType, propValue);
                                        }

                                        optionObj.AddProperty(propNames, consProp);
                                    }
                                }
                            }
                        }
                    }
                }

                // The default ticket is reset on every call, so it becomes null when no product
                // default is known.
                stdPCschema.SetDefaultTicket(loadPrintTicket(_ProductDefaultTicket));

            }
        }

        /// <summary>
        /// Overwrites fileName in the log directory on each call. Write errors are ignored, and
        /// null or empty elements are not logged.
        /// </summary>
        private void WriteXmlTolog(XElement ptpcXml, string fileName)
        {
            if (_IsRQueue || _IsPTPCLoggingEnabled)
            {
                if (ptpcXml != null)
                {
                    if (!ptpcXml.IsEmpty)
                    {
                        try
                        {
                            if (Directory.Exists(_PTPCLogsDir))
                            {
                                File.WriteAllText(Path.Combine(_PTPCLogsDir, fileName), ptpcXml.ToString());
                            }
                        }
                        catch (Exception)
                        {
                            // not able to log to file, no impact to main work
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses between GetDevCaps and GetDevCaps2 in ApplyDeviceCapsToStandardPC and is passed
        /// to PTHandler in ConvertToStandardPT.
        /// </summary>
        public void setDefualt(bool bSet)
        {
            bSetDefault = bSet;
        }

        /// <summary>
        /// Stored only; it takes effect in the next PTHandler created by a conversion.
        /// </summary>
        public void LoadProductCaps(XElement productCap)
        {
            _productCaps = productCap;
        }

        /// <summary>
        /// Stored only; it is handed to each PTHandler created afterwards.
        /// </summary>
        public void LoadUserDefinedPDL(string UserDefinedPDL)
        {
            _UserDefinedPDL = UserDefinedPDL;
        }

        /// <summary>
        /// A ConvertToStandardPC call with refreshDevCapFromTicket set clears this, after which the
        /// JobProductDefault parameter is used instead.
        /// </summary>
        public void LoadProductDefaultTicket(XElement productDefault)
        {
            _ProductDefaultTicket = productDefault;
        }
    }
}
