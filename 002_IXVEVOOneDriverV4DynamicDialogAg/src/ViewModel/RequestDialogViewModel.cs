/*
 * Drives the request dialog that collects a user access code and a secure-print password before a
 * job prints. RequestDialogViewModel reads its starting state from AggregationModel.Instance.InPT
 * during field initialisation, so the model must already hold the input ticket. It builds two
 * child view models and re-validates whenever either raises PropertyChanged. On Confirm or Cancel
 * it writes a RESULT document, and when needed a modified copy of the ticket, back to shared
 * memory. JobAccountControlViewModel checks the access-code length, and ManualDuplexPopupVM turns
 * ticket parameters into localised instruction text and image paths from the assembly's resources.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel
{
    using System.ComponentModel;
    using System.Runtime.Remoting.Channels;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Model;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Util;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.View.Converters;

    public class RequestDialogViewModel : BaseViewModel
    {
        /// <summary>
        /// The name, not the number, goes into RETURN, e.g. "UPDATED".
        /// </summary>
        public enum ResultType
        {
            OK = 0,
            UPDATED = 1,
            CANCEL = 2
        }

        /// <summary>
        /// {0} takes the ResultType name and {1} the byte size of the written ticket, 0 when no
        /// ticket was written.
        /// </summary>
        private const string ResultFormat = @"<?xml version=""1.0"" encoding=""utf-8""?><RESULT><RETURN>{0}</RETURN><PT_SIZE>{1}</PT_SIZE></RESULT>";

        private const string xPathDocumentEJAMode = @"//psf:Feature[@name='ns0000:DocumentEJAMode']/psf:Option";

        private const string xPathpromptOnPrinting = @"//psf:Feature[@name='ns0000:PromptOnPrinting']/psf:Option";

        /// <summary>
        /// These paths are nested under DocumentEJAMode, so they match only features inside that
        /// feature.
        /// </summary>
        private const string xPathFeatureAccessControl =
                        @"//psf:Feature[@name='ns0000:DocumentEJAMode']/psf:Feature[@name='ns0000:FeatureAccessControl']/psf:Option";

        private const string xPathFeatureControlByLocalQuota =
                        @"//psf:Feature[@name='ns0000:DocumentEJAMode']/psf:Feature[@name='ns0000:FeatureControlByLocalQuota']/psf:Option";

        private const string xPathFeatureLocalQuota =
                        @"//psf:Feature[@name='ns0000:DocumentEJAMode']/psf:Feature[@name='ns0000:LocalQuota']/psf:Option";

        public const string xPathJobStorageOption = @"//psf:Feature[@name='ns0000:JobStoragePrivateSecure']/psf:Option";

        public const string XPathResourceKey = @"//psf:ParameterInit[@name='ns0000:JobEncryptionMethodResourceKey']/psf:Value";

        private bool _IsPinModeVisible;

        /// <summary>
        /// Native import with Unicode strings; LPTStr under CharSet.Unicode marshals each argument
        /// as UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IXVEVO.OneDriver.CustomBidi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool SEPasswordManager([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string SEPassword,
                                                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string LoggedInDomainUser,
                                                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
                                                        string TargetKeyInCredManager,
                                                    bool ToSave);

        private JobAccountControlViewModel _JobAccountControlVM;

        /// <summary>
        /// Field initialisers run before the constructor and read InPT straight away, so creating
        /// this view model without a loaded input ticket throws NullReferenceException. Each field
        /// holds the first matching psf:Option, or null when the ticket lacks that feature.
        /// </summary>
        private XElement jobAccountingConfirmXmlOption = AggregationModel
            .Instance.InPT.XmlDocument.XPathSelectElement(xPathDocumentEJAMode, PrintSchemaNamespaceManager.Instance);

        private XElement promptOnPrintingXmlOption = AggregationModel
            .Instance.InPT.XmlDocument.XPathSelectElement(xPathpromptOnPrinting, PrintSchemaNamespaceManager.Instance);

        private JobSecureModeControlViewModel _JobSecureModeControlVM;

        private XElement PrivateSecureEncryptOption = AggregationModel.Instance.InPT.XmlDocument
            .XPathSelectElement(xPathJobStorageOption, PrintSchemaNamespaceManager.Instance);

        private string _QueueName = string.Empty;

        private bool _IsValid;

        public RequestDialogViewModel()
        {
            // Handlers are attached before each Update so values loaded there already trigger
            // validation; during the first Update the secure-mode child does not exist yet, which
            // the null check in CheckAlllItemValidation covers.
            this._JobAccountControlVM = new JobAccountControlViewModel();
            this._JobAccountControlVM.PropertyChanged += this._JobAccountControlVM_PropertyChanged;
            this._JobAccountControlVM.Update();
            this._JobSecureModeControlVM = new JobSecureModeControlViewModel();
            this._JobSecureModeControlVM.PropertyChanged += this._JobSecureModeControlVM_PropertyChanged;
            this._JobSecureModeControlVM.Update();
        }

        /// <summary>
        /// Any change in a child re-evaluates IsValid for the whole dialog.
        /// </summary>
        private void _JobAccountControlVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckAlllItemValidation();
        }

        private void _JobSecureModeControlVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckAlllItemValidation();
        }

        #region Properties

        public bool IsPinModeVisible
        {
            get
            {
                return this._IsPinModeVisible;
            }

            set
            {
                this._IsPinModeVisible = value;
                this.OnPropertyChanged("IsPinModeVisible");
            }
        }

        public JobAccountControlViewModel JobAccountControlVM
        {
            get
            {
                return this._JobAccountControlVM;
            }
        }

        public JobSecureModeControlViewModel JobSecureModeControlVM
        {
            get
            {
                return this._JobSecureModeControlVM;
            }
        }

        public string QueueName
        {
            get
            {
                return this._QueueName;
            }
        }

        public bool IsValid
        {
            get
            {
                return this._IsValid;
            }
            set
            {
                this._IsValid = value;
                this.OnPropertyChanged("IsValid");
            }
        }

        #endregion Properties

        #region User Input Method

        /// <summary>
        /// Cancel writes only the result with PT_SIZE 0 and leaves the output ticket block
        /// unwritten.
        /// </summary>
        public void Cancel()
        {
            this.SaveResult(ResultType.CANCEL);
        }

        public void Confirm()
        {
            // UPDATED with a rewritten ticket is needed when the code was edited, the password
            // panel was shown, or private secure encryption is selected; otherwise OK reports
            // PT_SIZE 0.
            if (this.JobAccountControlVM.IsValueChanged || this.JobSecureModeControlVM.IsJobSecureModeVisible ||
                (this.PrivateSecureEncryptOption != null && this.PrivateSecureEncryptOption.Attribute("name").Value == "ns0000:PrivateSecureEncryptJob"))
            {
                this.SaveResult(ResultType.UPDATED, this.SaveOutTicket());
            }
            else
            {
                this.SaveResult(ResultType.OK);
            }
        }

        public bool ShouldShowDialog { get; set; }

        #endregion User Input Method

        #region ViewModel Maintenance

        public void Update()
        {
            // Access-code entry applies only when EJA mode is EJA_AccessCode and PromptOnPrinting
            // is ShowEJADialog; the same test is repeated in CheckAlllItemValidation and
            // SaveOutTicket.
            if (this.jobAccountingConfirmXmlOption != null && this.promptOnPrintingXmlOption != null &&
                this.jobAccountingConfirmXmlOption.Attribute("name").Value == "ns0000:EJA_AccessCode" &&
                this.promptOnPrintingXmlOption.Attribute("name").Value == "ns0000:ShowEJADialog")
            {
                this.JobAccountControlVM.IsVisible = true;
                this.ShouldShowDialog = true;
            }

            if (this.PrivateSecureEncryptOption != null &&
                this.PrivateSecureEncryptOption.Attribute("name").Value == "ns0000:PrivateSecureEncryptJob")
            {
                // Without a saved password the user has to enter one, so the secure-mode panel is
                // shown.
                if (!this.JobSecureModeControlVM.IsSEPPasswordSaved())
                {
                    this.JobSecureModeControlVM.IsJobSecureModeVisible = true;
                    this.ShouldShowDialog = true;
                }
                else if (!this.JobAccountControlVM.IsVisible)
                {
                    // With a saved password the dialog is skipped, unless the access code is
                    // still to be asked for.
                    this.ShouldShowDialog = false;
                    this.SaveResult(ResultType.UPDATED, this.SaveOutTicket());
                }
            }

            this.CheckAlllItemValidation();
        }

        public void CheckAlllItemValidation()
        {
            // Each check stays null when its feature is off, so only the features in play decide
            // IsValid.
            bool? validJobAccountControl = null;
            if (this.jobAccountingConfirmXmlOption != null && this.promptOnPrintingXmlOption != null &&
            this.jobAccountingConfirmXmlOption.Attribute("name").Value == "ns0000:EJA_AccessCode" &&
            this.promptOnPrintingXmlOption.Attribute("name").Value == "ns0000:ShowEJADialog")
            {
                validJobAccountControl = this.JobAccountControlVM.IsVisible && this.JobAccountControlVM.IsValid;
            }

            bool? validJobSecureModeControl = null;
            if (this.PrivateSecureEncryptOption != null &&
            this.PrivateSecureEncryptOption.Attribute("name").Value == "ns0000:PrivateSecureEncryptJob" && this.JobSecureModeControlVM != null)
            {
                // A hidden password panel means the saved password is used, which counts as valid.
                if (!this.JobSecureModeControlVM.IsJobSecureModeVisible)
                {
                    validJobSecureModeControl = true;
                }
                else
                {
                    validJobSecureModeControl = this.JobSecureModeControlVM.IsJobSecureModeVisible && this.JobSecureModeControlVM.IsPasswordValid;
                }
            }

            // With neither feature in play IsValid keeps its last value. Example: access code on
            // and valid gives true and secure mode off gives null, so IsValid = true && true =
            // true.
            if (validJobAccountControl != null || validJobSecureModeControl != null)
            {
                this.IsValid = (validJobAccountControl ?? true) && (validJobSecureModeControl ?? true);
            }
        }

        #endregion ViewModel Maintenance

        #region Private Method

        private long SaveOutTicket()
        {
            var aggregationModel = AggregationModel.Instance;
            // Round-tripping through a string gives OutPT its own tree, so the edits below leave
            // InPT and the option elements cached from it untouched.
            aggregationModel.OutPT.XmlDocument = XElement.Parse(aggregationModel.InPT.XmlDocument.ToString());

            if ((this.PrivateSecureEncryptOption != null) && (this.PrivateSecureEncryptOption.Attribute("name").Value == "ns0000:PrivateSecureEncryptJob"))
            {
                // Secure-mode changes go in first, then the access code below is written into the
                // same copy.
                this.JobSecureModeControlVM.UpdatePTandSavePassword(aggregationModel);
            }

            if (this.jobAccountingConfirmXmlOption != null && this.promptOnPrintingXmlOption != null &&
         this.jobAccountingConfirmXmlOption.Attribute("name").Value == "ns0000:EJA_AccessCode" &&
         this.promptOnPrintingXmlOption.Attribute("name").Value == "ns0000:ShowEJADialog")
            {
                // Sets the existing access-code value, or else adds a ParameterInit with an empty
                // psf:Value under the root and fills it through the same XPath.
                if (aggregationModel.OutPT.XmlDocument.XPathSelectElement(JobAccountControlViewModel.XPathAccessCode, PrintSchemaNamespaceManager.Instance) != null)
                {
                    aggregationModel.OutPT.XmlDocument.XPathSelectElement(
                        JobAccountControlViewModel.XPathAccessCode, PrintSchemaNamespaceManager.Instance).Value = this.JobAccountControlVM.Value;
                }
                else
                {
                    XNamespace psfNamespace = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
                    XNamespace xsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

                    aggregationModel.OutPT.XmlDocument.Add(new XElement(psfNamespace + "ParameterInit",
                         new XAttribute("name", "ns0000:DocumentEJAUserAccessCode"),
                             new XElement(psfNamespace + "Value",
                             new XAttribute(xsiNamespace + "type", "xsd:string"))));
                    aggregationModel.OutPT.XmlDocument.XPathSelectElement(
                        JobAccountControlViewModel.XPathAccessCode, PrintSchemaNamespaceManager.Instance).Value = this.JobAccountControlVM.Value;
                }
            }

            // Written under the output ticket's name; the returned byte count becomes PT_SIZE in
            // the result.
            return AggregationModel.SetString(aggregationModel.OutPT.Name, aggregationModel.OutPT.XmlDocument.ToString());
        }

        private void SaveResult(ResultType resultType, long ptSize = 0)
        {
            var aggregationModel = AggregationModel.Instance;

            // Parsing checks that the formatted text is well-formed XML, and the element's
            // ToString leaves out the declaration. Example: UPDATED with 2048 gives
            // <RESULT><RETURN>UPDATED</RETURN><PT_SIZE>2048</PT_SIZE></RESULT>.
            var xe = XElement.Parse(string.Format(ResultFormat, resultType.ToString(), ptSize));
            AggregationModel.SetString(aggregationModel.OutResult.Name, xe.ToString());
        }

        #endregion Private Method
    }

    /// <summary>
    /// Holds the access code typed by the user, its length rule and the messages shown when the
    /// code is too short.
    /// </summary>
    public class JobAccountControlViewModel : BaseViewModel
    {
        /// <summary>
        /// The access code is read from the ticket, while the display name and length bounds are
        /// read from the capabilities document.
        /// </summary>
        public static readonly string XPathAccessCode =
                                       "//psf:ParameterInit[@name='ns0000:DocumentEJAUserAccessCode']/psf:Value";

        public static readonly string XPathDisplayName =
                                       "//psf:Option[@name='ns0000:IDS_JOB_ACCOUNTING_USER_CODE']/psf:Property[@name='psk:DisplayName']/psf:Value";

        public static readonly string XPathMaxLength =
                                       "//psf:ParameterDef[@name='ns0000:DocumentEJAUserAccessCode']/psf:Property[@name='psf:MaxLength']/psf:Value";

        public static readonly string XPathMinLength =
                                       "//psf:ParameterDef[@name='ns0000:DocumentEJAUserAccessCode']/psf:Property[@name='psf:MinLength']/psf:Value";

        #region Properties
        public string ErrorMSG
        {
            get { return this._ErrorMSG; }
            set
            {
                this._ErrorMSG = value;
                this.OnPropertyChanged("ErrorMSG");
            }
        }

        public System.Windows.Visibility HintVisibility
        {
            get { return this._HintVisibility; }
            set
            {
                this._HintVisibility = value;
                this.OnPropertyChanged("HintVisibility");
            }
        }

        /// <summary>
        /// True once the current code differs from the one Update loaded from the ticket.
        /// </summary>
        public bool IsValueChanged
        {
            get { return this._OriginValue != this._Value; }
        }

        public bool IsVisible
        {
            get { return this._IsVisible; }
            set
            {
                this._IsVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }

        public int MaxLength
        {
            get { return this._MaxLength; }
            set { this._MaxLength = value; }
        }

        public int MinLength
        {
            get { return this._MinLength; }
            set { this._MinLength = value; }
        }

        public string OptionName
        {
            get { return this._OptionName; }
            set { this._OptionName = value; }
        }

        /// <summary>
        /// Returns a resource key rather than display text.
        /// </summary>
        public string Title
        {
            get { return "IDS_CONFIRM_PASSWORD"; }
        }

        /// <summary>
        /// Each assignment re-runs CheckValue, so IsValid, HintVisibility and ErrorMSG follow the
        /// text.
        /// </summary>
        public string Value
        {
            get { return this._Value; }
            set { this._Value = value; this.CheckValue(); }
        }
        /// <summary>
        /// Setting IsValid raises no PropertyChanged; parents hear of changes through the
        /// HintVisibility and ErrorMSG notifications that CheckValue raises.
        /// </summary>
        public bool IsValid
        {
            get { return this._IsValid; }
            set { this._IsValid = value; }
        }
        #endregion Properties

        #region View Model Maintenance

        private bool _IsVisible;

        private bool _IsValid;

        private string _ErrorMSG = "";

        private System.Windows.Visibility _HintVisibility =
            System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Default bounds are 4 to 8 characters, and only MinLength is checked by CheckValue.
        /// </summary>
        private int _MaxLength = 8;

        private int _MinLength = 4;

        private string _OptionName = "IDS_JOB_ACCOUNTING_USER_CODE";

        private string _OriginValue = string.Empty;

        private string _Value = string.Empty;

        public JobAccountControlViewModel()
        {
        }

        public void Update()
        {
            // InPC is null when the capabilities could not be read, so the label falls back to a
            // fixed English name.
            var inPCXmlDoc = AggregationModel.Instance.InPC?.XmlDocument;
            this.OptionName = inPCXmlDoc != null
                ? inPCXmlDoc.XPathSelectElement(XPathDisplayName, PrintSchemaNamespaceManager.Instance).Value
                : "User Access Code";
            this.MaxLength = this._MaxLength;
            this.MinLength = this._MinLength;
            if (AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(
                XPathAccessCode,
                PrintSchemaNamespaceManager.Instance) != null)
            {
                // The chained assignment passes the ticket value through the Value setter, which
                // runs CheckValue, and stores the same value as the original, so IsValueChanged
                // starts false. With no access code in the ticket both stay empty, CheckValue
                // never runs and IsValid stays false.
                this._OriginValue =
                    this.Value = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(
                    XPathAccessCode,
                    PrintSchemaNamespaceManager.Instance).Value;
            }
        }

        #endregion View Model Maintenance

        #region Private method

        private void CheckValue()
        {
            // Example with MinLength 4: "12" fails and shows the hint, "" gives the blank-field
            // message, and "1234" passes and hides the hint.
            this.IsValid = this.Value.Length >= this.MinLength;
            this.HintVisibility = this.IsValid
                ? System.Windows.Visibility.Collapsed
                : System.Windows.Visibility.Visible;
            if (!this.IsValid)
            {
                if (this.Value.Length < 1)
                {
                    this.ErrorMSG = "IDS_JOB_BLANK_FIELD";
                    return;
                }

                // The converter turns the resource key into a localised format string, and
                // MinLength is passed to string.Format as its first argument.
                var converter = new StringToGPDStringConverter();

                this.ErrorMSG = string.Format(
                    converter.Convert("IDS_JOB_ACCOUNTING_LENGTH", null, null, null).ToString(),
                    this.MinLength);
            }
        }
    }
    #endregion Private method

    /// <summary>
    /// Prepares text and image paths for the manual duplex instruction popup from ticket
    /// parameters.
    /// </summary>
    public class ManualDuplexPopupVM : BaseViewModel
    {
        private enum EFeedType
        {
            Straight = 0,

            CFeed,

            StarsStella,
        }

        private string _ImagePath1;

        private string _ImagePath2;

        private string _ImagePath3;

        private string _textFirstPart;

        private string _textSecondPart;

        private System.Resources.ResourceSet resources;

        public ManualDuplexPopupVM()
        {
            // Opens the assembly's ".g" resource set, where WPF stores compiled resources, for the
            // current UI culture, creating it if needed and falling back to parent cultures.
            var resourceManager = new System.Resources.ResourceManager(
                                                System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".g",
                                                System.Reflection.Assembly.GetExecutingAssembly());
            this.resources = resourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);

            this._ImagePath1 = this._ImagePath2 = this._ImagePath3 = string.Empty;
            this._textFirstPart = this._textSecondPart = string.Empty;

            var instructionValueElement = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(@"//psf:ParameterInit[@name='ns0000:JobManualDuplexInstructionText1']/psf:Value", PrintSchemaNamespaceManager.Instance);
            // A missing parameter leaves the text empty.
            this._textFirstPart = (instructionValueElement == null) ? "" : this.GetLocalisedString(instructionValueElement.Value);

            instructionValueElement = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(@"//psf:ParameterInit[@name='ns0000:JobManualDuplexInstructionText2']/psf:Value", PrintSchemaNamespaceManager.Instance);
            this._textSecondPart = (instructionValueElement == null) ? "" : this.GetLocalisedString(instructionValueElement.Value);

            instructionValueElement = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(@"//psf:ParameterInit[@name='ns0000:JobManualDuplexInstructionImage1']/psf:Value", PrintSchemaNamespaceManager.Instance);
            // The path is set whenever the parameter exists; if no matching resource is found,
            // ValidateImageName returns empty and the path is just "../Asset/Image/".
            if (instructionValueElement != null)
            {
                var value = this.ValidateImageName(instructionValueElement.Value);
                this._ImagePath1 = "../Asset/Image/" + value;
            }

            instructionValueElement = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(@"//psf:ParameterInit[@name='ns0000:JobManualDuplexInstructionImage2']/psf:Value", PrintSchemaNamespaceManager.Instance);
            if (instructionValueElement != null)
            {
                var value = this.ValidateImageName(instructionValueElement.Value);
                this._ImagePath2 = "../Asset/Image/" + value;
            }

            instructionValueElement = AggregationModel.Instance.InPT.XmlDocument.XPathSelectElement(@"//psf:ParameterInit[@name='ns0000:JobManualDuplexInstructionImage3']/psf:Value", PrintSchemaNamespaceManager.Instance);
            if (instructionValueElement != null)
            {
                var value = this.ValidateImageName(instructionValueElement.Value);
                this._ImagePath3 = "../Asset/Image/" + value;
            }
        }

        public string ImagePath1
        {
            get
            {
                return this._ImagePath1;
            }
        }

        public string ImagePath2
        {
            get
            {
                return this._ImagePath2;
            }
        }

        public string ImagePath3
        {
            get
            {
                return this._ImagePath3;
            }
        }

        public string TextFirstPart
        {
            get
            {
                return this._textFirstPart;
            }
        }

        public string TextSecondPart
        {
            get
            {
                return this._textSecondPart;
            }
        }

        private string GetLocalisedString(string value)
        {
            var finalString = string.Empty;
            if (!string.IsNullOrEmpty(value))
            {
                // The value is a comma-separated list of string keys whose translations are joined
                // with nothing between them: "A,B" gives GetString("A") + GetString("B").
                var stringKeys = value.Split(',');

                for (var i = 0; i < stringKeys.Length; i++)
                {
                    finalString += StringDictionary.Instance.GetString(stringKeys[i]);
                }
            }

            return finalString;
        }

        private string ValidateImageName(string imgName)
        {
            var resource = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(imgName))
                {
                    // Right-to-left cultures first try a variant with "Rtl" before the extension,
                    // so "step1.png" becomes "step1Rtl.png", and the plain name is tried when that
                    // is absent. Both lookups ignore case.
                    if (this.isRTL())
                    {
                        var image = System.IO.Path.ChangeExtension(imgName, null) + "Rtl" + System.IO.Path.GetExtension(imgName);
                        var imageResource = this.resources.GetObject("Asset/Image/" + image, true);
                        if (imageResource != null)
                        {
                            resource = image;
                        }
                    }

                    if (string.IsNullOrEmpty(resource))
                    {
                        var imageResource = this.resources.GetObject("Asset/Image/" + imgName, true);
                        if (imageResource != null)
                        {
                            resource = imgName;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // A failed lookup yields an empty name instead of an exception.
                resource = string.Empty;
            }

            return resource;
        }

        private bool isRTL()
        {
            // Direction follows CurrentCulture, while the resource set above was chosen by
            // CurrentUICulture.
            if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
            {
                return true;
            }

            return false;
        }
    }
}
