/*
 * Keeps one process-wide table from IDS keys to display text. The constructor fills it with
 * English entries. SetPrinterCapability then overwrites any key the printer's capabilities supply,
 * so printer text wins only for keys it names. GetString hands back the key itself when no entry
 * exists.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.Model
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// The dialog texts by IDS key: the printer's localized strings from its capabilities, else English.
    /// </summary>
    public class StringDictionary
    {
        #region Fields

        /// <summary>
        /// Takes every Option under any Feature whose name starts with the string cluster prefix;
        /// psf resolves through PrintSchemaNamespaceManager.
        /// </summary>
        private const string XPathStringOptions = "//psf:Feature[starts-with(@name,'ns0000:JobStringsCluster')]/psf:Option";

        /// <summary>
        /// Evaluated relative to each option to reach its DisplayName value; only the first match
        /// is used.
        /// </summary>
        private const string XPathDisplayName = "psf:Property[@name='psk:DisplayName']/psf:Value";

        private static readonly Dictionary<string, string> _EnglishStrings = new Dictionary<string, string>
        {
            { "IDS_JOB_ACCOUNTING_USER_CODE", "User Access Code" },
            { "IDS_CONFIRM_PASSWORD", "Confirm Password" },
            { "IDS_JOB_BLANK_FIELD", "This field cannot be blank." },
            { "IDS_JOB_ACCOUNTING_LENGTH", "Enter at least {0} characters." },
            { "IDS_PW_ENTER", "Enter the password in both boxes." },
            { "IDS_PASSWORD_NOT_MATCH", "The passwords do not match." },
            { "IDS_PASSWORD_LENGTH", "The password must be {0} to {1} characters long." },
            { "IDS_PASSWORD", "Password" },
            { "IDS_SAVE_AS_DEFAULT_PASSWORD", "Save as default password" },
            { "IDS_MANUAL_DUPLEX", "Manual Duplex" },
            { "IDS_OK", "OK" },
            { "IDS_CANCEL", "Cancel" }
        };

        /// <summary>
        /// Per-instance table; since only the shared Instance is created, every caller reads and
        /// writes this one table.
        /// </summary>
        private readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();

        #endregion

        #region Constructor

        private StringDictionary()
        {
            this.SetDefaultEnglishString();
        }

        #endregion

        #region Properties

        public static StringDictionary Instance { get; } = new StringDictionary();

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the strings the driver put into the capabilities' string clusters.
        /// </summary>
        public void SetPrinterCapability(XElement printCapabilities)
        {
            // Options without a name attribute or DisplayName value are skipped and leave earlier
            // text in place.
            foreach (var option in printCapabilities.XPathSelectElements(XPathStringOptions, PrintSchemaNamespaceManager.Instance))
            {
                var name = (string)option.Attribute("name");
                var value = option.XPathSelectElement(XPathDisplayName, PrintSchemaNamespaceManager.Instance);
                if (name != null && value != null)
                {
                    // Drops everything up to the first colon, e.g. "ns0000:IDS_OK" is stored under
                    // "IDS_OK"; a name with no colon gives IndexOf -1 and is kept whole.
                    this._Strings[name.Substring(name.IndexOf(':') + 1)] = value.Value;
                }
            }
        }

        /// <summary>
        /// Sets the English strings.
        /// </summary>
        public void SetDefaultEnglishString()
        {
            foreach (var item in _EnglishStrings)
            {
                // Indexer assignment overwrites, so a later call resets the English keys while
                // leaving keys added from capabilities.
                this._Strings[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Gives the text of a key; text that is no known key comes back as it is.
        /// </summary>
        public string GetString(string key)
        {
            string value;
            if (key != null && this._Strings.TryGetValue(key, out value))
            {
                return value;
            }

            // A null key yields an empty string rather than null.
            return key ?? string.Empty;
        }

        #endregion
    }
}
