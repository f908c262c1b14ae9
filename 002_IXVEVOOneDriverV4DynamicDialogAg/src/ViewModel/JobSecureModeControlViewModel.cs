/*
 * Backs the secure-encrypted job option of a print dialog. It reads password limits from the input
 * print ticket and checks the two password entries each time either one is set. On commit it
 * writes the encryption method into the output print ticket and stores the encrypted password
 * through native vault calls. Update must run before the control is shown, so the limits and the
 * queue name come from the tickets. UpdatePTandSavePassword is the commit step and ends by calling
 * UpdateSEPPassword. The vault key names are built once in the constructor from the current
 * Windows identity and are shared by the save, delete and lookup calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using IXVEVO.OneDriver.V4.DynamicDialogAgent.Model;
using IXVEVO.OneDriver.V4.DynamicDialogAgent.View.Converters;
using IXVEVO.OneDriver.V4.Shared.Model.PrintSchema;

namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel
{
    /// <summary>
    /// The password must have at least the minimum length, and both entries must match.
    /// </summary>
    public class JobSecureModeControlViewModel : BaseViewModel
    {
        #region  Password Policy

        #region definition

        /// <summary>
        /// Passed as the optional entropy to ProtectedData.Protect, so any reader of the stored
        /// blob must pass exactly the same bytes to ProtectedData.Unprotect.
        /// </summary>
        private readonly string S_ADDITIONALENTROPY = "<ADDITIONAL_ENTROPY>";

        /// <summary>
        /// Xpath of JobSecureMode.
        /// </summary>
        public static readonly string XPathFeatureName = "//psf:Option[@name='ns0000:IDS_MAKE_JOB_PRIVATE_SECURE']/psf:Property[@name='psk:DisplayName']/psf:Value";

        public static readonly string XPathOptionName = "//psf:Option[@name='ns0000:IDS_SEP_JOB']/psf:Property[@name='psk:DisplayName']/psf:Value";

        /// <summary>
        /// Password max length.
        /// </summary>
        public static readonly string XPathMaxPwLength = "//psf:ParameterInit[@name='ns0000:JobStoragePasswordMaxLength']/psf:Value";

        /// <summary>
        /// Password min length.
        /// </summary>
        public static readonly string XPathMinPwLength = "//psf:ParameterInit[@name='ns0000:JobStoragePasswordMinLength']/psf:Value";

        /// <summary>
        /// Support alphanumeric.
        /// </summary>
        public static readonly string XPathIsAlphaNumericPwPath = "//psf:ParameterInit[@name='ns0000:JobStoragePasswordIsAlphaNumeric']/psf:Value";

        /// <summary>
        /// The path of PrivatePrint option.
        /// </summary>
        private readonly string XPathFeatureJobStoragePrivateSecure = "//psf:Feature[@name='ns0000:JobStoragePrivateSecure']";

        /// <summary>
        /// The path of PrivatePrint option.
        /// </summary>
        private readonly string XPathJobStorageSecureEncryptionMethod = "//psf:Feature[@name='ns0000:JobStoragePrivateSecure']/psf:Feature[@name='ns0000:JobStorageSecureEncryptionMethod']/psf:Option";
        /// <summary>
        /// Name given to the nested Feature that UpdatePTandSavePassword creates when the output
        /// ticket has the private secure feature but no encryption method option under it.
        /// </summary>
        private readonly string NameJobStorageSecureEncryptionMethod = "ns0000:JobStorageSecureEncryptionMethod";

        /// <summary>
        /// ScoredProperty name added to the encryption method option; it points, through a
        /// ParameterRef, at the ParameterInit named on the next line, which is given the value "2".
        /// </summary>
        private readonly string NameEncryptionMethodResourceLocation = "ns0000:EncryptionMethodResourceLocation";
        private readonly string NameJobEncryptionMethodResourceLocation = "ns0000:JobEncryptionMethodResourceLocation";

        /// <summary>
        /// ScoredProperty name whose ParameterRef points at the ParameterInit named on the next
        /// line, which receives the selected vault key name.
        /// </summary>
        private readonly string NameEncryptionMethodResourceKey = "ns0000:EncryptionMethodResourceKey";
        private readonly string NameJobEncryptionMethodResourceKey = "ns0000:JobEncryptionMethodResourceKey";


        /// <summary>
        /// Native save. It receives the encrypted bytes with their length, the vault user name, the
        /// vault key name and the printer queue name.
        /// </summary>
        [DllImport("IXVEVO.OneDriver.CustomBidi.dll", CharSet = CharSet.Unicode)]
        public static extern bool SavePassword([MarshalAs(UnmanagedType.LPArray)] Byte[] SEPassword, Int32 sizeOfSEPassword, [MarshalAs(UnmanagedType.LPTStr)]String LoggedInDomainUser, [MarshalAs(UnmanagedType.LPTStr)]String TargetKeyInCredManager, [MarshalAs(UnmanagedType.LPTStr)] String prtName);

        /// <summary>
        /// Queried by IsSEPPasswordSaved, and there only with the default key name.
        /// </summary>
        [DllImport("IXVEVO.OneDriver.CustomBidi.dll", CharSet = CharSet.Unicode)]
        public static extern bool IsPasswordPresent([MarshalAs(UnmanagedType.LPTStr)]String LoggedInDomainUser, [MarshalAs(UnmanagedType.LPTStr)]String TargetKeyInCredManager, [MarshalAs(UnmanagedType.LPTStr)] String prtName);

        /// <summary>
        /// Called right after a save to remove the entry stored under whichever key was not chosen.
        /// </summary>
        [DllImport("IXVEVO.OneDriver.CustomBidi.dll", CharSet = CharSet.Unicode)]
        public static extern bool DeletePassword([MarshalAs(UnmanagedType.LPTStr)]String LoggedInDomainUser, [MarshalAs(UnmanagedType.LPTStr)]String TargetKeyInCredManager, [MarshalAs(UnmanagedType.LPTStr)] String prtName);

        #endregion define

        #region Private members

        /// <summary>
        /// The error message.
        /// </summary>
        private string _ErrorMSG = "";

        /// <summary>
        /// Is error visible.
        /// </summary>
        private Visibility _ErrorVisibility = Visibility.Collapsed;

        /// <summary>
        /// Control is visible or not.
        /// </summary>
        private bool _IsJobSecureModeVisible;

        /// <summary>
        /// Secure print name.
        /// </summary>
        private string _FeatureOptionName = "Print Mode : Secure encrypted";

        /// <summary>
        /// The max length of the password.
        /// </summary>
        private int _MaxLength = 16;

        /// <summary>
        /// The min length of the password.
        /// </summary>
        private int _MinLength = 6;

        /// <summary>
        /// Password doesn't change.
        /// </summary>
        private string _OriginPassword = string.Empty;

        /// <summary>
        /// The first password box content.
        /// </summary>
        private string _InputPassword1 = string.Empty;

        /// <summary>
        /// The second password box content.
        /// </summary>
        private string _InputPassword2 = string.Empty;

        /// <summary>
        /// Is password valid.
        /// </summary>
        private bool _IsPasswordValid;

        /// <summary>
        /// Support alphanumeric
        /// </summary>
        private bool _SupportAlphanumericPW;

        /// <summary>
        /// bool value to know whether users password
        /// save or NOt
        /// </summary>
        private bool _SaveDefaultPassword;

        private string CurentTargetName = string.Empty;

        /// <summary>
        /// User name without the domain, from Environment.UserName, passed as the user argument to
        /// all three native calls.
        /// </summary>
        private string UserNameInVault = string.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// Error message.
        /// </summary>
        public string ErrorMSG
        {
            get { return _ErrorMSG; }
            set
            {
                _ErrorMSG = value;
                OnPropertyChanged("ErrorMSG");
            }
        }

        /// <summary>
        /// Dummy Password
        /// </summary>
        public string DummyPassword
        {
            // UpdateSEPPassword compares InputPassword1 with this value and saves nothing when
            // they are equal.
            get;
            set;
        }

        /// <summary>
        /// SEP job string.
        /// </summary>
        public string FeatureOptionName
        {
            // Unlike ErrorMSG, this setter raises no change notification, so a bound view only
            // sees the value it read first.
            get
            {
                return _FeatureOptionName;
            }
            set
            {
                _FeatureOptionName = value;
            }
        }

        /// <summary>
        /// If there is an error.
        /// </summary>
        public Visibility ErrorVisibility
        {
            get { return _ErrorVisibility; }
            set
            {
                _ErrorVisibility = value;
                OnPropertyChanged("ErrorVisibility");
            }
        }

        /// <summary>
        /// Value isn't set when first set feature value.
        /// </summary>
        public bool IsPasswordChanged
        {
            get
            {
                // True as soon as the first box differs from _OriginPassword. With the default
                // empty strings on both sides it is false.
                return _OriginPassword != _InputPassword1;
            }
        }

        /// <summary>
        /// Control is visible or not.
        /// </summary>
        public bool IsJobSecureModeVisible
        {
            get
            {
                return _IsJobSecureModeVisible;
            }
            set
            {
                _IsJobSecureModeVisible = value;
                OnPropertyChanged("IsJobSecureModeVisible");
            }
        }

        /// <summary>
        /// Password max length.
        /// </summary>
        public int MaxLength
        {
            // Set by Update from the ticket. In this class it only fills the length error message;
            // CheckPW enforces MinLength alone.
            get
            {
                return _MaxLength;
            }
            set
            {
                _MaxLength = value;
            }
        }

        /// <summary>
        /// Password min length.
        /// </summary>
        public int MinLength
        {
            // Default 6 until Update finds the ticket parameter. CheckPW compares the first
            // entry's length against it.
            get
            {
                return _MinLength;
            }
            set
            {
                _MinLength = value;
            }
        }

        /// <summary>
        /// The content of the first password box.
        /// </summary>
        public string InputPassword1
        {
            // Setting either box reruns CheckPW on the current pair, so validity, message and
            // visibility always reflect the latest two values.
            set
            {
                _InputPassword1 = value;
                CheckPW(_InputPassword1, _InputPassword2);
            }
            get
            {
                return _InputPassword1;
            }
        }

        /// <summary>
        /// The content of the second password box.
        /// </summary>
        public string InputPassword2
        {
            set
            {
                _InputPassword2 = value;
                CheckPW(_InputPassword1, _InputPassword2);
            }
            get
            {
                return _InputPassword2;
            }
        }

        /// <summary>
        /// Password is valid or not.
        /// </summary>
        public bool IsPasswordValid
        {
            get
            {
                return _IsPasswordValid;
            }
            set
            {
                _IsPasswordValid = value;
                OnPropertyChanged("IsPasswordValid");
            }
        }

        /// <summary>
        /// Support alphanumeric
        /// </summary>
        public bool SupportAlphanumericPW
        {
            set
            {
                _SupportAlphanumericPW = value;
            }

            get
            {
                return _SupportAlphanumericPW;
            }
        }

        /// <summary>
        /// save password in the vault
        /// </summary>
        public bool SaveDefaultPassword
        {
            // UpdatePTandSavePassword picks the default vault key when this is true and the
            // per-user key otherwise. IsSEPPasswordSaved sets it to true.
            set
            {
                _SaveDefaultPassword = value;
                OnPropertyChanged("SaveDefaultPassword");
            }
            get
            {
                return _SaveDefaultPassword;
            }
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public JobSecureModeControlViewModel()
        {
            _SupportAlphanumericPW = false;
            String UserNameWithDomain = WindowsIdentity.GetCurrent().Name;
            UserNameInVault = Environment.UserName;
            CurentTargetName = UserNameWithDomain.Replace("\\", "_") + "_HPSUPD";
            // The default key is the per-user key plus "_DEFAULT", so both keys stay tied to the
            // same Windows identity.
            DefaultTargetName = CurentTargetName + "_DEFAULT";
        }

        /// <summary>
        /// Update ahead of showing this control.
        /// </summary>
        public void Update()
        {
            // Each of the three ticket parameters replaces its default only when present.
            // Int32.Parse throws FormatException on a non-numeric value.
            if (AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathMaxPwLength, PrintSchemaNamespaceManager.Instance) != null)
            {
                MaxLength = Int32.Parse(AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathMaxPwLength, PrintSchemaNamespaceManager.Instance).Value);
            }
            if (AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathMinPwLength, PrintSchemaNamespaceManager.Instance) != null)
            {
                MinLength = Int32.Parse(AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathMinPwLength, PrintSchemaNamespaceManager.Instance).Value);
            }
            if (AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathIsAlphaNumericPwPath, PrintSchemaNamespaceManager.Instance) != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case; a value such as
                // "1" throws FormatException.
                SupportAlphanumericPW = Convert.ToBoolean(AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(XPathIsAlphaNumericPwPath, PrintSchemaNamespaceManager.Instance).Value);
            }
            // The job data element is unqualified, so no namespace manager is passed. If it is
            // absent, _QueueName keeps its earlier value, which is null before any Update.
            string XPathQueueName = "//PRINTER_QUEUE";
            if (AggregationModel.Instance.InJobData.XmlDocument.XPathSelectElement(XPathQueueName) != null)
            {
                _QueueName = AggregationModel.Instance.InJobData.XmlDocument.XPathSelectElement(XPathQueueName).Value;
            }
        }

        /// <summary>
        /// Assigned only by Update and passed to every native vault call, so Update has to run
        /// before a save or a lookup.
        /// </summary>
        private string _QueueName;

        #region Private methods

        /// <summary>
        /// Check the password.
        /// Empty PW1 or PW2,        Please enter the password.
        /// PW1 shorter than min,    Length message with min and max length.
        /// PW1 != PW2,              Password Mismatch.
        /// </summary>
        private void CheckPW(string pw1, string pw2)
        {
            // The two ifs are complementary; whitespace-only input counts as empty. With MinLength
            // 6: ("abc","abc") gives the length message, ("abcdef","abcdeg") gives the mismatch
            // key, and ("abcdef","abcdef") is valid with an empty message.
            if (string.IsNullOrWhiteSpace(pw1) || string.IsNullOrWhiteSpace(pw2))
            {
                IsPasswordValid = false;
                ErrorMSG = "IDS_PW_ENTER";
            }

            if (!String.IsNullOrWhiteSpace(pw1) && !String.IsNullOrWhiteSpace(pw2))
            {
                // Only the first entry's length is tested. The second is held to the same length
                // only through the equality check below.
                if(pw1.Length >= this.MinLength)
                {
                    IsPasswordValid = pw1 == pw2 ? true : false;
                    ErrorMSG = (pw1 == pw2) ? string.Empty : "IDS_PASSWORD_NOT_MATCH";
                }
                else
                {
                    IsPasswordValid = false;
                    StringToGPDStringConverter converter = new StringToGPDStringConverter();
                    // This branch stores the converted text with the limits filled in as format
                    // arguments 0 and 1. The other branches store a resource key as it stands.
                    ErrorMSG = String.Format(converter.Convert("IDS_PASSWORD_LENGTH", null, null, null).ToString(), MinLength, MaxLength);
                }
            }
            // Runs after either branch, so the error shows exactly when the pair is not valid,
            // including when a box is empty.
            ErrorVisibility = IsPasswordValid ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion

        #region Update PD
        /// <summary>
        /// Nothing happens when the first box is empty or still equals DummyPassword. An empty
        /// result from Encrypt means protection failed, and then neither the save nor the delete
        /// runs.
        /// </summary>
        public void UpdateSEPPassword(String targetName)
        {
            if (!string.Equals(InputPassword1, DummyPassword) && !String.IsNullOrEmpty(InputPassword1))
            {
                byte[] enctpted = Encrypt(InputPassword1);
                if (enctpted.Length != 0)
                {
                    SavePassword(enctpted, enctpted.Length, UserNameInVault, targetName, _QueueName);

                    // Make sure the user save only one password in the vault
                    // If user once save password use global, to save password use local we need to clear the
                    // password saved in the vault to avoid save password use global AND save password use local
                    if (targetName == DefaultTargetName)
                    {
                        DeletePassword(UserNameInVault, CurentTargetName, _QueueName);
                    }
                    else
                    {
                        DeletePassword(UserNameInVault, DefaultTargetName, _QueueName);
                    }
                }
            }
        }

        public byte[] Encrypt(string inputstring)
        {
            // ASCII encoding replaces each character outside 0 to 127 with '?' before the bytes
            // are protected.
            byte[] inputByte = ASCIIEncoding.ASCII.GetBytes(inputstring);
            return this.Protect(inputByte);
        }

        private byte[] Protect(byte[] data)
        {
            try
            {
                // LocalMachine scope lets any account on this computer unprotect the blob, given
                // the same entropy bytes.
                return ProtectedData.Protect(data, ASCIIEncoding.ASCII.GetBytes(S_ADDITIONALENTROPY), DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("Data was not encrypted. An error occurred.");
                Console.WriteLine(e.ToString());
                // The empty array is the failure signal that UpdateSEPPassword checks through
                // Length.
                return new byte[0];
            }
        }

        /// <summary>
        /// Only the default key is looked up. A password stored under the per-user key leaves the
        /// result false. A true result also sets SaveDefaultPassword, so the next commit reuses the
        /// default key; this method never sets that flag back to false.
        /// </summary>
        public bool IsSEPPasswordSaved()
        {
            bool retVal = false;
            // Find if the passowrd is saved in the vault
            String FoundTargetName = string.Empty;

            if (IsPasswordPresent(UserNameInVault, DefaultTargetName, _QueueName))
            {
                retVal = true;  // Saved in default vault
                SaveDefaultPassword = true;
            }
            return retVal;
        }

        private string DefaultTargetName = string.Empty;

        private string DomainUserName = string.Empty;

        /// <summary>
        /// Update PT before getting aggregationmodel PT.
        /// </summary>
        public void UpdatePTandSavePassword(AggregationModel model)
        {
            // The key chosen here is written into the ticket as the resource key value and is also
            // the key the password is saved under. The two therefore always name the same vault
            // entry.
            string SelectedTargetName = string.Empty;

            if (SaveDefaultPassword)
                SelectedTargetName = DefaultTargetName;
            else
                SelectedTargetName = CurentTargetName;

            // Initialize print secure UI explicitly
            XElement scoredEncryptionMethodOptionElement = model.OutPT.XmlDocument.XPathSelectElement(XPathJobStorageSecureEncryptionMethod, PrintSchemaNamespaceManager.Instance);
            // The encryption method option is missing. If the private secure feature exists, a
            // nested Feature is built under it with an Option whose name is empty, and that Option
            // is renamed below. If the parent feature is missing too, the ticket is left unchanged
            // but the password is still saved.
            if (scoredEncryptionMethodOptionElement == null)
            {
                XElement scoredFeatureElement = model.OutPT.XmlDocument.XPathSelectElement(XPathFeatureJobStoragePrivateSecure, PrintSchemaNamespaceManager.Instance);
                if (scoredFeatureElement != null)
                {
                    XElement optionElement = new XElement(PSNS.Psf.Feature);
                    if (optionElement != null)
                    {
                        optionElement.SetAttributeValue("name", NameJobStorageSecureEncryptionMethod);
                    }
                    optionElement.Add(new XElement(PSNS.Psf.Option, new XAttribute("name", string.Empty)));
                    scoredFeatureElement.Add(optionElement);
                    // From here on, the new inner Option is the option element, so the name and
                    // the ScoredProperties below go on it.
                    scoredEncryptionMethodOptionElement = optionElement.Element(PSNS.Psf.Option);
                }
            }
            if (scoredEncryptionMethodOptionElement != null)
            {
                // The option must carry a name attribute. The Option created above has an empty
                // one, which is overwritten here.
                if (!String.Equals(scoredEncryptionMethodOptionElement.Attribute("name").Value, "ns0000:Password"))
                {
                    scoredEncryptionMethodOptionElement.Attribute("name").Value = "ns0000:Password";
                }

                XElement scoredPropertyElement = null;
                XElement paramRefElement = null;
                // The ScoredProperty and its ParameterRef are added only when not already present,
                // so repeated commits do not duplicate them.
                if (model.OutPT.XmlDocument.XPathSelectElement(GetScoredPropertyXPath(XPathJobStorageSecureEncryptionMethod, NameEncryptionMethodResourceLocation), PrintSchemaNamespaceManager.Instance) == null)
                {
                    scoredPropertyElement = CreateScoredPropertyNode(NameEncryptionMethodResourceLocation);
                    paramRefElement = CreateParameterRefNode(NameJobEncryptionMethodResourceLocation);
                    scoredPropertyElement.Add(paramRefElement);
                    scoredEncryptionMethodOptionElement.Add(scoredPropertyElement);
                }
                // An existing ParameterInit value is overwritten with "2". Otherwise a new
                // ParameterInit typed xsd:integer is appended to the output document.
                string encryptionMethodResourceLocationXPath = GetParameterInitValueXPath(NameJobEncryptionMethodResourceLocation);
                if (model.OutPT.XmlDocument.XPathSelectElement(encryptionMethodResourceLocationXPath, PrintSchemaNamespaceManager.Instance) != null)
                {
                    model.OutPT.XmlDocument.XPathSelectElement(encryptionMethodResourceLocationXPath, PrintSchemaNamespaceManager.Instance).Value = "2";
                }
                else
                {
                    XElement encryptionMethodResourceLocatonParamInitElement = this.CreateParameterInit(NameJobEncryptionMethodResourceLocation, "2", "xsd:integer");
                    if (encryptionMethodResourceLocatonParamInitElement != null)
                    {
                        model.OutPT.XmlDocument.Add(encryptionMethodResourceLocatonParamInitElement);
                    }
                }

                // Same add-if-missing step for the resource key ScoredProperty, attached to the
                // same option element.
                if (model.OutPT.XmlDocument.XPathSelectElement(GetScoredPropertyXPath(XPathJobStorageSecureEncryptionMethod, NameEncryptionMethodResourceKey), PrintSchemaNamespaceManager.Instance) == null)
                {
                    scoredPropertyElement = CreateScoredPropertyNode(NameEncryptionMethodResourceKey);
                    paramRefElement = CreateParameterRefNode(NameJobEncryptionMethodResourceKey);
                    scoredPropertyElement.Add(paramRefElement);
                    scoredEncryptionMethodOptionElement.Add(scoredPropertyElement);
                }
                // The resource key ParameterInit receives SelectedTargetName as an xsd:string,
                // either by updating an existing value or by appending a new element.
                string encryptionMethodResourceKeyXPath = GetParameterInitValueXPath(NameJobEncryptionMethodResourceKey);
                if (model.OutPT.XmlDocument.XPathSelectElement(encryptionMethodResourceKeyXPath, PrintSchemaNamespaceManager.Instance) != null)
                {
                    model.OutPT.XmlDocument.XPathSelectElement(encryptionMethodResourceKeyXPath, PrintSchemaNamespaceManager.Instance).Value = SelectedTargetName;
                }
                else
                {
                    XElement encryptionMethodResourceKeyParamInitElement = this.CreateParameterInit(NameJobEncryptionMethodResourceKey, SelectedTargetName, "xsd:string");
                    if (encryptionMethodResourceKeyParamInitElement != null)
                    {
                        model.OutPT.XmlDocument.Add(encryptionMethodResourceKeyParamInitElement);
                    }
                }
            }

            // Save password into Vault
            UpdateSEPPassword(SelectedTargetName);
        }

        private XElement CreateParameterInit(string parameterInitName, string value, string type)
        {
            XElement paramInitializer = null;
            // Returns null when the name is null or the value or type is empty; both callers check
            // for null before adding. The value is trimmed before it is stored.
            if ((null != parameterInitName) && !string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(type))
            {
                // The attribute name is copied from the first attribute of the input ticket's
                // first ParameterInit Value element, so new values use the same attribute name as
                // the input ticket. If the input ticket has no such element, xsi:type is used.
                XName valueAttributeName = AggregationModel.Instance.InPT.XmlDocument.Element(PSNS.Psf.ParameterInit)?.Element(PSNS.Psf.Value)?.FirstAttribute?.Name
                    ?? XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");

                paramInitializer = new XElement(PSNS.Psf.ParameterInit);
                paramInitializer.SetAttributeValue("name", parameterInitName);
                XElement paramInitializerValue = new XElement(PSNS.Psf.Value);
                paramInitializerValue.SetAttributeValue(valueAttributeName, type);
                paramInitializerValue.Value = value.Trim();
                paramInitializer.Add(paramInitializerValue);
            }

            return paramInitializer;
        }

        /// <summary>
        /// Create a scoredproperty element.
        /// </summary>
        /// <param name="optionName">Reference name.</param>
        /// <returns>A scoredproperty element.</returns>
        private XElement CreateScoredPropertyNode(string optionName)
        {
            // Returns null for a null or empty name. The callers in this class pass non-empty
            // constant names only.
            XElement scoredPropertyNode = null;
            if (!String.IsNullOrEmpty(optionName))
            {
                scoredPropertyNode = new XElement(PSNS.Psf.ScoredProperty);
                if (scoredPropertyNode != null)
                {
                    scoredPropertyNode.SetAttributeValue("name", optionName);
                }
            }

            return scoredPropertyNode;
        }

        /// <summary>
        /// Same rule as CreateScoredPropertyNode: null for an empty name, otherwise a ParameterRef
        /// whose name attribute is the given string.
        /// </summary>
        private XElement CreateParameterRefNode(string optionName)
        {
            XElement parameterRefNode = null;
            if (!String.IsNullOrEmpty(optionName))
            {
                parameterRefNode = new XElement(PSNS.Psf.ParameterRef);
                if (parameterRefNode != null)
                {
                    parameterRefNode.SetAttributeValue("name", optionName);
                }
            }

            return parameterRefNode;
        }

        /// <summary>
        /// Get the scoredproperty xpath.
        /// </summary>
        /// <param name="featurePath">Xpath of the feature.</param>
        /// <param name="scoredPropertyName">Reference name.</param>
        /// <returns>The scoredproperty xpath of the feature.</returns>
        private string GetScoredPropertyXPath(string featurePath, string scoredPropertyName)
        {
            // With NameEncryptionMethodResourceKey this gives the option path followed by
            // "/psf:ScoredProperty[@name = 'ns0000:EncryptionMethodResourceKey']". The name is
            // inserted between apostrophes as is, so it must not contain one.
            return featurePath + "/psf:ScoredProperty[@name = '" + scoredPropertyName + "']";
        }

        private string GetParameterInitXPath(string ParameterInitName)
        {
            return "//psf:ParameterInit[@name='" + ParameterInitName + "']/psf:Value";
        }

        private string GetParameterInitValueXPath(string ParameterInitName)
        {
            // For "ns0000:JobEncryptionMethodResourceKey" this gives
            // "//psf:ParameterInit[@name='ns0000:JobEncryptionMethodResourceKey']/psf:Value". The
            // leading // matches at any depth, and XPathSelectElement returns the first match.
            return "//psf:ParameterInit[@name='" + ParameterInitName + "']/psf:Value";
        }
        #endregion

        #endregion
    }
}
