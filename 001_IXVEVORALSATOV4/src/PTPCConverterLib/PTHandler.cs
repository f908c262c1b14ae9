/*
 * Rewrites a print ticket for one printer product before and during filtering. Construction loads
 * optional JSON device capabilities, then resolves ProductInfo (CID, PDL type, margin, direction,
 * delivery types) from the product element. Callers then run phases. HandlingByJsonCap2PC applies
 * the default options, conditional adjustments and properties given to InitializeHandlingSet.
 * HandlingInStdPT writes printer attributes, device language, margin, push-to-client parameters,
 * job variables, PJL lines and job storage into the ticket. HandlingInFilterContext sets margins
 * and auto-rotate tray data and needs the capabilities overload. Every step reads and mutates the
 * same ticket, so later steps see the options earlier ones chose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Newtonsoft.Json;

namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    using IXVEVO.OneDriver.V4.IPC;

    class PTHandler
    {
        #region item names
        /* namespace */
        internal const string vendorPrefix = "ns0000";
        internal const string vendorNamespace = @"http://schemas.hp.com/ptpc/2006/1";
        internal const string pskPrefix = "psk";
        internal const string pskNamespace = @"http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        internal const string psfPrefix = "psf";
        internal const string psfNamespace = @"http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        /* property */
        const String PROP_UCDEProperties = "UCDEProperties";
        const String PROP_CID = "CID";
        const String PROP_PrinterAttributes = "PrinterAttributes";
        const String PROP_PrinterAttributes_RefDevCap = "RefDevCap";
        const String PROP_PrinterAttributes_DyMargin = "DyMargin";
        const String PROP_PrinterAttributes_OutDirection = "OutDirection";
        const String PROP_PrinterAttributes_RotateForLand = "RotateForLand";
        const String PROP_PrinterAttributes_SupportSnapping = "SupportSnapping";
        const String PROP_PrinterAttributes_CID = "CID";
        const String PROP_PrinterAttributes_RefManualType = "RefManualType";
        const String PROP_PrinterAttributes_RoamDocumentType = "RoamDocumentType";
        const String PROP_PrinterAttributes_RemoteDeliveryType = "RemoteDeliveryType";

        const String PROP_JobVars = "JobVars";
        const String PROP_JobVars_UserName = "UserName";
        const String PROP_JobVars_JobName = "JobName";
        const String PROP_JobVars_PIN = "PIN";
        const String PROP_JobVars_Password = "Password";

        const String PROP_DocumentStartPJL = "DocumentStartPJL";

        /* parameter-init */
        const String PARAM_JobStoragePIN = "JobStoragePIN";
        const String PARAM_JobStoragePassword = "JobStoragePassword";

        /* feature name */
        const String FT_JobPageOrder = "JobPageOrder";
        const String OPT_Standard = "Standard";
        const String OPT_Reverse = "Reverse";

        const String FT_JobDestination = "JobDestination";
        const String OPT_PushToClient = "PushToClient";

        const String FT_JobDeviceLanguage = "JobDeviceLanguage";
        const String OPT_PDF = "PDF";

        const String FT_JobDeviceMarigin = "JobDeviceMarigin";
        const String OPT_Margin0 = "Margin0";
        const String OPT_Margin70 = "Margin70";
        const String OPT_Margin100 = "Margin100";
        const String OPT_Margin5mm = "Margin5mm";
        const String OPT_MarginEdgeToEdge = "MarginEdgeToEdge";

        const String FT_PageRotate = "PageRotate";
        const String OPT_AutoRotate = "AutoRotate";
        const String OPT_NoRotation = "NoRotation";

        const String FT_PageInputBin = "PageInputBin";
        const String OPT_LFP_AUTOMATIC = "LFP_AUTOMATIC";
        const String OPT_LFP_AUTO = "LFP_AUTO";

        const String FT_JobStoragePrivateSecure = "JobStoragePrivateSecure";
        const String OPT_PrivateSecureOff = "PrivateSecureOff";
        const String OPT_PrivateSecurePINtoPrint = "PrivateSecurePINtoPrint";
        const String OPT_PrivateSecureEncryptJob = "PrivateSecureEncryptJob";

        const String FT_JobStorageUserName = "JobStorageUserName";
        const String OPT_UserNameCurrent = "UserNameCurrent";

        const String FT_JobStorageJobName = "JobStorageJobName";
        const String OPT_JobNameAuto = "JobNameAuto";

        const String FT_JobStorage = "JobStorage";
        const String OPT_JobStorageOff = "JobStorageOff";
        const String OPT_JobStoragePersonalJob = "JobStoragePersonalJob";
        const String OPT_JobStorageStoreJob = "JobStorageStoreJob";

        const String FT_JobStorageStore = "JobStorageStore";
        const String OPT_On = "On";

        const string FT_PageBorderless = "PageBorderless";
        const string OPT_PageBorderless_Borderless = "Borderless";

        const string FT_DocumentMargins = "DocumentMargins";
        const string OPT_DocumentMargins_Alternate = "Alternate";

        const string FT_JobMarginsLayout = "JobMarginsLayout";
        const string OPT_JobMarginsLayout_Oversize = "Oversize";
        const string OPT_JobMarginsLayout_ClipContentsByMargins = "ClipContentsByMargins";

        const string FT_JobDynamicLayoutAdjustment = "JobDynamicLayoutAdjustment";
        const string OPT_Clip = "Clip";
        const string OPT_ScaleDown = "ScaleDown";

        #endregion

        /// <summary>
        /// The ticket every step reads and mutates. Most methods check it for null, but
        /// jobStoreToPt and the constructor use it directly.
        /// </summary>
        private IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket PT;
        /// <summary>
        /// Capabilities are set only by the second constructor. The filter-context methods return
        /// without changes while this is null.
        /// </summary>
        private IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilities PC;
        //CIDv4
        private Dictionary<string, string> DevCaps;

        //RQueue
        private bool _IsRQueue;

        //customized FeatureSet for the product
        private List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> _autoAdjustmentSets;
        /// <summary>
        /// Maps a feature key name to an option name. applyDefaultSet forces each feature to that
        /// option, creating the feature from capabilities if the ticket lacks it.
        /// </summary>
        private Dictionary<string, string> _defaultSets;

        /// <summary>
        /// Each entry maps a property key ("prefix:name" or "name") to a pair of (sub-property key,
        /// (namespace URI, value)). applyPropertySet creates the property and sub-property when
        /// absent, or overwrites an existing sub-property's value.
        /// </summary>
        private List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> _propertySets;

        /// <summary>
        /// Filled during construction by setProductInfo, the only writer. Every handling step reads
        /// it, so later changes to the ticket's CID do not alter it.
        /// </summary>
        private ProductInfo _productInfo;

        public ProductInfo ProductInfo
        {
            get
            {
                return _productInfo;
            }
        }

        /// <summary>
        /// Parameter names that makeUpPushToClientParameters adds with empty values when the job
        /// goes to PushToClient, so they are present in that case.
        /// </summary>
        private List<string> PARAMS_FOR_PUSHCLIENT = new List<string>(new string[] {
                                                                        "JobLocalNW_Device_IPAddress",
                                                                        "JobLocalNW_Device_HostName",
                                                                        "JobLocalNW_Device_Protocols_Supported",
                                                                        "JobPrivatePickupSettable",
                                                                        "JobPrivatePickupEnabledInDashboard"
                                                                    });

        /// <summary>
        /// IsRQueue defaults to true. When it is false, HandlingInStdPT also sets the device
        /// language and margin, and printerAttributeToPt adds the CID attribute.
        /// </summary>
        public PTHandler(IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket pt, XElement productCaps, 
            string UserDefinedPDL = null, string JobJsonDeviceCaps = null, bool IsRQueue = true)
        {
            PT = pt;
            _IsRQueue = IsRQueue;

            string szDevCaps = null;
            // An explicit JobJsonDeviceCaps argument wins over the ticket's JobJsonDeviceCaps
            // ParameterInit. The ticket value is read only when the argument is null or empty.
            if (!string.IsNullOrEmpty(JobJsonDeviceCaps))
            {
                szDevCaps = JobJsonDeviceCaps; // dagent took over
            }
            else
            {
                szDevCaps = (string)(pt.GetParameterInit("JobJsonDeviceCaps")?.GetValue()); // Legacy path from Plugin
            }

            if (!string.IsNullOrEmpty(szDevCaps))
            {
                try
                {
                    // The JSON must be a flat object of string values, for example {"CID":"ABC"}.
                    // Anything else throws, the exception is caught, and DevCaps stays null so the
                    // ticket's own CID is used.
                    DevCaps = JsonConvert.DeserializeObject<Dictionary<string, string>>(szDevCaps);
                }
                catch
                {
                    DevCaps = null;
                }
            }

            // DevCaps must be set before this call, because setProductInfo prefers the CID found
            // there.
            _productInfo = new ProductInfo();
            setProductInfo(productCaps, UserDefinedPDL);
        }

        public PTHandler(IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket pt, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilities pc, 
            XElement productCaps, string UserDefinedPDL = null, 
            string JobJsonDeviceCaps = null, bool IsRQueue = true)
            : this( pt, productCaps, UserDefinedPDL, JobJsonDeviceCaps, IsRQueue)
        {
            // PC is assigned after the chained constructor has run, so setProductInfo never
            // depends on it; only the filter-context methods use it.
            PC = pc;
        }

        public void InitializeHandlingSet(
            List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> autoAdjustmentSets,
            Dictionary<string, string> defaultSets,
            List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> propertySets)
        {
            // The three collections are stored by reference, not copied. Each adjustment set pairs
            // a condition (feature, option) with a list of actions (feature, option). The actions
            // apply only when the ticket currently selects the condition option.
            _autoAdjustmentSets = autoAdjustmentSets;
            _defaultSets = defaultSets;
            _propertySets = propertySets;
        }

        /// <summary>
        /// Phases run in a fixed order: defaults first, so adjustment conditions see the default
        /// options, then adjustments, then properties. Each phase is a no-op when its collection is
        /// null or empty.
        /// </summary>
        public void HandlingByJsonCap2PC(bool bDefault, bool bAdjust, bool bSetProperty = true)
        {
            if(bDefault)
            {
                applyDefaultSet();
            }

            if(bAdjust)
            {
                autoAdjustmentFeatureSet();
            }

            if (bSetProperty)
            {
                applyPropertySet();
            }
        }

        public void HandlingInFilterContext()
        {
            // The margin is set before the auto-rotate step. The tray-property check then chooses
            // between attaching tray properties to AutoRotate and replacing AutoRotate with
            // NoRotation.
            setDynmaicMargin();
            if (availablePropertyForTrayInfoInPC())
            {
                addARSSPropertyToAutoRotateOption();
            }
            else
            {
                setARSSDisabled();
            }
        }

        public void HandlingInStdPT()
        {
            // Printer attributes are rebuilt first from ProductInfo alone; they do not depend on
            // the options the later steps change.
            printerAttributeToPt();

            if (!_IsRQueue)
            {
                // The device language is set before the margin step because setDynmaicMargin
                // checks for the PDF language in its roam RAW case.
                setJobDeviceLanguage();
                setDynmaicMargin();
            }

            // Push-to-client parameters depend only on JobDestination, which no earlier step in
            // this method changes.
            makeUpPushToClientParameters();
            // PIN and password are copied into parameters before the PJL step, which reads the
            // same JobVars sub-properties.
            jobVarsPropertyToParam();
            makeDocumentStartPJLProperty();
            // Job storage is normalised last, after the PJL lines were built from the same
            // private/secure selection.
            jobStoreToPt();
        }

        #region common handling

        /// <summary>
        /// Resolves ProductInfo in layers. It takes the CID from DevCaps or the ticket, then the
        /// PDL type from the CID's product types. Next it applies attributes from the matching
        /// ProductType element, and finally attributes on the CID element itself, which override
        /// them. Nothing is set when the element is null, the CID is empty, or no CID element
        /// matches.
        /// </summary>
        internal void setProductInfo(XElement productInfoElement, string UserDefinedPDL)
        {
            if (productInfoElement != null)
            {
                // priority on CIDv4 DevCap
                string CIDCategory;
                // A DevCaps "CID" entry takes priority. The ticket's UCDEProperties/CID
                // sub-property is read only when DevCaps is null or lacks that key.
                if(DevCaps == null || !DevCaps.TryGetValue(PROP_CID, out CIDCategory))
                {
                    CIDCategory = PT.GetSubProperty(PROP_UCDEProperties, PROP_CID, vendorNamespace)?.GetValue();
                }
                if (!string.IsNullOrEmpty(CIDCategory))
                {
                    _productInfo.CID = CIDCategory;
                    // from productInfo Section
                    XElement productInfo = productInfoElement.XPathSelectElement($"/CIDs/CID[@name='{CIDCategory}']");
                    if (productInfo != null)
                    {
                        // productTypes is a comma list that is not trimmed, and its first entry is
                        // the default PDL type. Example: "Product_PCL6,Product_PS" gives
                        // Product_PCL6 unless the user PDL is exactly "Product_PS".
                        string[] szTypes = productInfo.Attribute("productTypes").Value.Split(new char[] { ',' });
                        string firstType = szTypes[0];

                        // A user-defined PDL wins only when it equals one of the listed types
                        // exactly, case included. Otherwise, or when it is empty, the first listed
                        // type stays.
                        if (!string.IsNullOrEmpty(UserDefinedPDL))
                        {
                            // Categorize PDL Type
                            IEnumerable<string> sames = szTypes.Where(pdl => pdl == UserDefinedPDL);
                            if(sames!=null && sames.Count() > 0)
                            {
                                firstType = sames.First();
                            }
                        }

                        // Type names outside these seven leave pdlType unchanged. The chosen name
                        // is also the key for the ProductType lookup below.
                        if (firstType == "Product_PCL3") _productInfo.pdlType = PDL_type.PCL;
                        else if (firstType == "Product_PCL3GUIBERT") _productInfo.pdlType = PDL_type.PCL3GUIBERT;
                        else if (firstType == "Product_PCLmS") _productInfo.pdlType = PDL_type.PCLmS;
                        else if (firstType == "Product_PDF") _productInfo.pdlType = PDL_type.PDF;
                        else if (firstType == "Product_PS") _productInfo.pdlType = PDL_type.PS;
                        else if (firstType == "Product_HyPCL6") _productInfo.pdlType = PDL_type.HybridPCL6;
                        else if (firstType == "Product_PCL6") _productInfo.pdlType = PDL_type.PCL6;

                        // from productType Section
                        XElement productTypeInfo = productInfoElement.XPathSelectElement($"/ProductTypes/ProductType[@name='{firstType}']");
                        // ProductType attributes are applied first, and matching attributes on the
                        // CID element then overwrite them. Example: type dyMargin 100 and CID
                        // dyMargin 70 end as 70.
                        if (productTypeInfo != null)
                        {
                            string szDynMargin = productTypeInfo.Attribute("dyMargin")?.Value;
                            string szOutDirection = productTypeInfo.Attribute("outDirection")?.Value;
                            string szRotateForLand = productTypeInfo.Attribute("rotateForLand")?.Value;
                            string szSupportSnapping = productTypeInfo.Attribute("supportSnapping")?.Value;
                            string szRoamDocumentType = productTypeInfo.Attribute("roamDocumentType")?.Value;
                            string szRemoteDeliveryType = productTypeInfo.Attribute("remoteDeliveryType")?.Value;

                            // int.Parse and bool.Parse throw on text such as "70px" or "yes".
                            // bool.Parse accepts true or false in any letter case.
                            if (!string.IsNullOrEmpty(szDynMargin)) _productInfo.dyMargin = int.Parse(szDynMargin);
                            // Any non-empty value other than "FACEUP" gives FACEDOWN. Likewise the
                            // roam type is RAW only for "RAW", and the delivery type is roam only
                            // for "roam"; all three comparisons are case-sensitive.
                            if (!string.IsNullOrEmpty(szOutDirection)) _productInfo.outDirection = szOutDirection == "FACEUP" ? Output_Direction.FACEUP : Output_Direction.FACEDOWN;
                            if (!string.IsNullOrEmpty(szRotateForLand)) _productInfo.rotateForLand = bool.Parse(szRotateForLand);
                            if (!string.IsNullOrEmpty(szSupportSnapping)) _productInfo.supportSnapping = bool.Parse(szSupportSnapping);
                            if (!string.IsNullOrEmpty(szRoamDocumentType)) _productInfo.roamDocumentType = szRoamDocumentType == "RAW" ? ROAM_DOCUMENT_TYPE.RAW : ROAM_DOCUMENT_TYPE.TRANSFER;
                            if( !string.IsNullOrEmpty(szRemoteDeliveryType)) _productInfo.remoteDeliveryType = szRemoteDeliveryType == "roam" ? REMOTE_DELIVERY_TYPE.roam : REMOTE_DELIVERY_TYPE.smart_print;
                        }

                        // update with CIDDefintions' product type info
                        string ctDynMargin = productInfo.Attribute("dyMargin")?.Value;
                        string ctOutDirection = productInfo.Attribute("outDirection")?.Value;
                        string ctRotateForLand = productInfo.Attribute("rotateForLand")?.Value;
                        string ctSupportSnapping = productInfo.Attribute("supportSnapping")?.Value;
                        string ctManualType = productInfo.Attribute("manualType")?.Value;
                        string ctDevCap = productInfo.Attribute("devCap")?.Value;
                        string ctRoamDocumentType = productInfo.Attribute("roamDocumentType")?.Value;
                        string ctRemoteDeliveryType = productInfo.Attribute("remoteDeliveryType")?.Value;

                        // The same parsing rules apply here as for the ProductType values, so a
                        // bad number or boolean on the CID element throws as well.
                        if (!string.IsNullOrEmpty(ctDynMargin)) _productInfo.dyMargin = int.Parse(ctDynMargin);
                        if (!string.IsNullOrEmpty(ctOutDirection)) _productInfo.outDirection = ctOutDirection == "FACEUP" ? Output_Direction.FACEUP : Output_Direction.FACEDOWN; // {FACEDOWN | FACEUP}
                        if (!string.IsNullOrEmpty(ctRotateForLand)) _productInfo.rotateForLand = bool.Parse(ctRotateForLand);
                        if (!string.IsNullOrEmpty(ctSupportSnapping)) _productInfo.supportSnapping = bool.Parse(ctSupportSnapping);
                        // The manual duplex type and devCap category come only from the CID
                        // element. printerAttributeToPt writes them only when they are non-empty.
                        if (!string.IsNullOrEmpty(ctManualType)) _productInfo.manualDuplexType = ctManualType;
                        if (!string.IsNullOrEmpty(ctDevCap)) _productInfo.devCapCategory = ctDevCap;
                        if (!string.IsNullOrEmpty(ctRoamDocumentType)) _productInfo.roamDocumentType = ctRoamDocumentType == "RAW" ? ROAM_DOCUMENT_TYPE.RAW : ROAM_DOCUMENT_TYPE.TRANSFER;
                        if (!string.IsNullOrEmpty(ctRemoteDeliveryType)) _productInfo.remoteDeliveryType = ctRemoteDeliveryType == "roam" ? REMOTE_DELIVERY_TYPE.roam : REMOTE_DELIVERY_TYPE.smart_print;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true whenever the collection is non-empty, even if no entry changed the ticket;
        /// false means there was nothing to apply.
        /// </summary>
        internal bool applyPropertySet()
        {
            if(_propertySets != null && _propertySets.Count > 0)
            {
                foreach(var props in _propertySets)
                {
                    // compatibility at RM2.7.3.1865
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty featureProp = PT.GetProperty(props.Key) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty;
                    string featurePropName = null;
                    string featurePropPrefix = null;
                    // Example: "psk:Foo" gives prefix psk and name Foo, while "Foo" gives no
                    // prefix. With more than one colon only the first two parts are used.
                    string[] szFeatureProps = props.Key.Split(new char[] { ':' });
                    if (szFeatureProps.Length > 1)
                    {
                        featurePropPrefix = szFeatureProps[0];
                        featurePropName = szFeatureProps[1];
                    }
                    else
                    {
                        featurePropName = szFeatureProps[0];
                    }

                    if(featureProp == null)
                    {

                        // Only a psk prefix selects the print schema keywords namespace. Any other
                        // prefix, or none, falls back to the vendor namespace.
                        if (!string.IsNullOrEmpty(featurePropPrefix) && featurePropPrefix == pskPrefix)
                        {
                            featureProp = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(featurePropName, pskPrefix, pskNamespace, typeof(string), null);
                        }
                        else
                        {
                            featureProp = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(featurePropName, vendorPrefix, vendorNamespace, typeof(string), null);
                        }
                        PT.AddProperty(featurePropName, featureProp);
                    }

                    if (featureProp != null)
                    {
                        KeyValuePair<string, KeyValuePair<string, string>> actualValueProps = props.Value;
                        // An empty sub-property key leaves the property with no value written. A
                        // sub-property is written only when both its namespace URI and its value
                        // are non-empty.
                        if(!string.IsNullOrEmpty(actualValueProps.Key))
                        {
                            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty actualValueProp = PT.GetSubProperty(featurePropName, actualValueProps.Key, null) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty;
                            string actualValuePropNamespaceUri = actualValueProps.Value.Key;
                            string actualValuePropValue = actualValueProps.Value.Value;
                            if(!string.IsNullOrEmpty(actualValuePropNamespaceUri) && !string.IsNullOrEmpty(actualValuePropValue))
                            {
                                // A missing sub-property is created under the same prefix rule as
                                // its parent, passing the entry's namespace URI and value. An
                                // existing one only has its value replaced.
                                if(actualValueProp == null)
                                {
                                    // compatibility at RM2.7.3.1865
                                    string subPropName = null;
                                    string subPropPrefix = null;
                                    string[] szSubProps = actualValueProps.Key.Split(new char[] { ':' });
                                    if (szSubProps.Length > 1)
                                    {
                                        subPropPrefix = szSubProps[0];
                                        subPropName = szSubProps[1];
                                    }
                                    else
                                    {
                                        subPropName = szSubProps[0];
                                    }

                                    if (!string.IsNullOrEmpty(subPropPrefix) && subPropPrefix == pskPrefix)
                                    {
                                        actualValueProp = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(subPropName, pskPrefix, pskNamespace, actualValuePropNamespaceUri, actualValuePropValue);
                                    }
                                    else
                                    {
                                        actualValueProp = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(subPropName, vendorPrefix, vendorNamespace, actualValuePropNamespaceUri, actualValuePropValue);
                                    }
                                    PT.AddSubProperty(featurePropName, subPropName, actualValueProp);
                                }
                                else
                                {
                                    actualValueProp.SetValue(actualValuePropValue);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rules run in list order against the live ticket, so an action of one rule can satisfy or
        /// undo the condition of a later rule. Features absent from the ticket are skipped
        /// silently, both as conditions and as action targets. Returns true for any non-empty list.
        /// </summary>
        internal bool autoAdjustmentFeatureSet()
        {
            if (_autoAdjustmentSets != null && _autoAdjustmentSets.Count > 0)
            {
                foreach (var set in _autoAdjustmentSets)
                {
                    // Handle The Conditions
                    var condition = set.Key;
                    string szFT = condition.Key;
                    string szOption = condition.Value;
                    if (PT.GetFeatureByKeyName(szFT)?.SelectedOption?.Name == szOption)
                    {
                        // Handle The Accordingly Attached Actions
                        foreach(var act in set.Value)
                        {
                            string ftr = act.Key;
                            string ftrop = act.Value;
                            PT.GetFeatureByKeyName(ftr)?.SetOption(ftrop);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for any non-empty collection, whatever each entry did. A feature that
        /// cannot be set or created is left as it was.
        /// </summary>
        internal bool applyDefaultSet()
        {
            if (_defaultSets != null && _defaultSets.Count > 0)
            {
                foreach (var item in _defaultSets)
                {
                    string szFT = item.Key;
                    string szFTOption = item.Value;
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaFeature ft = PT.GetFeatureByKeyName(szFT);

                    if (ft != null)
                    {
                        // An existing feature is touched only when its selected option differs
                        // from the default, which avoids re-setting an already matching option.
                        if(ft.SelectedOption?.Name != szFTOption)
                        {
                            PT.GetFeatureByKeyName(szFT)?.SetOption(szFTOption);
                        }
                    }
                    else
                    {
                        // A missing feature is built from the ticket's capabilities. It is added
                        // only if the capability exists and SetOption reports OK. Any exception
                        // drops that entry, and the loop continues with the next one.
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature newFt = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(szFT, PT.GetCapabilities());
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature ftCap = PT.GetCapabilities()?.GetFeatureByKeyName(szFT) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature;
                        if(newFt != null && ftCap != null)
                        {
                            try
                            {
                                newFt.InitializeCapabilities(ftCap);
                                if (newFt.SetOption(szFTOption) == IXVEVO.OneDriver.V4.IPC.HP_IPC_RESULT.HP_IPC_OK)
                                {
                                    PT.AddFeature(szFT, newFt);
                                }
                            }
                            catch
                            {
                                // leave
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /* Make sure that Double-side Printing will be applied. */
        private void makeUpDuplexMode()
        {
            if( DevCaps!= null && DevCaps.ContainsKey("DuplexUnit_Installed") && DevCaps["DuplexUnit_Installed"] == "Installed")
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature jobDuplexAllDocumentsContiguously = PT.GetFeatureWithoutPrefix("JobDuplexAllDocumentsContiguously") as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature;
                if (jobDuplexAllDocumentsContiguously != null)
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption selectedOption = jobDuplexAllDocumentsContiguously.SelectedOption;
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption op = jobDuplexAllDocumentsContiguously.GetOption(selectedOption.Name, selectedOption.NamespaceUri); //vendor namespace

                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty prop = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateScoredPropertyWithQName("DuplexMode", pskPrefix, pskNamespace, "psk:Automatic");
                    op.AddProperty("DuplexMode", prop);
                }
            }

        }

        /* Must be handled in order to the mobile application's own response. */
        private void setJobDeviceLanguage()
        {
            string jobDeviceLanguageOption = null;
            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature jobDeviceLanguage = PT.GetFeatureWithoutPrefix(FT_JobDeviceLanguage) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature;
            if (jobDeviceLanguage != null)
            {
                // Maps the product's PDL type to an option named after the enum value. PCL3GUIBERT
                // and any unlisted type become PCL6. Nothing changes when the ticket lacks the
                // feature.
                switch (_productInfo.pdlType)
                {
                    case PDL_type.PCL6:
                    case PDL_type.PCL3GUIBERT:
                        jobDeviceLanguageOption = PDL_type.PCL6.ToString();
                        break;
                    case PDL_type.HybridPCL6:
                        jobDeviceLanguageOption = PDL_type.HybridPCL6.ToString();
                        break;
                    case PDL_type.PS:
                        jobDeviceLanguageOption = PDL_type.PS.ToString();
                        break;
                    case PDL_type.PDF:
                        jobDeviceLanguageOption = PDL_type.PDF.ToString();
                        break;
                    case PDL_type.PCL:
                        jobDeviceLanguageOption = PDL_type.PCL.ToString();
                        break;
                    case PDL_type.PCLmS:
                        jobDeviceLanguageOption = PDL_type.PCLmS.ToString();
                        break;
                    default:
                        jobDeviceLanguageOption = PDL_type.PCL6.ToString();
                        break;
                }
                jobDeviceLanguage.SetOption(jobDeviceLanguageOption);
            }
        }

        private void makeUpPushToClientParameters()
        {
            if( PT != null )
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature jobDestination = PT.GetFeatureWithoutPrefix(FT_JobDestination) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature;

                // Acts only when JobDestination selects PushToClient. A listed parameter already
                // in the ticket keeps its value; missing ones are added as vendor string
                // parameters with an empty value.
                if (isSelectedOptionInPT(jobDestination, OPT_PushToClient))
                {
                    foreach (var param_item in PARAMS_FOR_PUSHCLIENT)
                    {
                        if (PT.GetParameterInit(param_item) == null)
                        {
                            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter param_init = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter.CreateParameterInit(param_item, vendorPrefix, vendorNamespace, typeof(string), "");
                            PT.AddParameterInit(param_item, param_init);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the margin the ticket currently asks for with the margin the matching case
        /// needs, and replaces JobDeviceMarigin per case. When the requested margin is smaller, it
        /// forces JobDynamicLayoutAdjustment to ScaleDown. Cases are tried in order: roam RAW PDF
        /// push, borderless, alternate document margins, oversize or clip layout, then the product
        /// margin.
        /// </summary>
        private void setDynmaicMargin()
        {
            if(PT != null)
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption ptMarginOption = PT.GetFeature(FT_JobDeviceMarigin, vendorNamespace)?.SelectedOption;
                // ptMargin comes from the selection before any replacement below. Margin0,
                // MarginEdgeToEdge, unknown names and a missing feature all count as 0.
                int ptMargin = 0;
                int targetMargin = 0;

                if(ptMarginOption != null && !string.IsNullOrEmpty(ptMarginOption.Name))
                {
                    if (ptMarginOption.Name == OPT_Margin70)
                    {
                        ptMargin = 70;
                    }
                    else if (ptMarginOption.Name == OPT_Margin100)
                    {
                        ptMargin = 100;
                    }
                    else if (ptMarginOption.Name == OPT_Margin5mm)
                    {
                        // Margin5mm counts as 118, the same value the product dyMargin uses to
                        // choose that option below.
                        ptMargin = 118;
                    }
                }

                // case Roam_RAW
                if(isSelectedOptionInPT( PT.GetFeatureWithoutPrefix(FT_JobDestination), OPT_PushToClient ) && isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobDeviceLanguage), OPT_PDF) &&
                   _productInfo?.remoteDeliveryType == REMOTE_DELIVERY_TYPE.roam && _productInfo?.roamDocumentType == ROAM_DOCUMENT_TYPE.RAW)
                {
                    // All four conditions must hold: PushToClient destination, PDF language, roam
                    // delivery and RAW roam document type. Any one failing falls through to the
                    // borderless check.
                    targetMargin = 0;
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_dynmargin_roam_raw = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDeviceMarigin, vendorPrefix, vendorNamespace);
                    ft_dynmargin_roam_raw.SetOption(OPT_Margin0, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin0, vendorPrefix, vendorNamespace));
                    PT.SetFeature(FT_JobDeviceMarigin, ft_dynmargin_roam_raw);
                }
                // Borderless
                else if(isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_PageBorderless), OPT_PageBorderless_Borderless))
                {
                    targetMargin = 0;
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_dynmargin_borderless = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDeviceMarigin, vendorPrefix, vendorNamespace);
                    ft_dynmargin_borderless.SetOption(OPT_Margin0, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin0, vendorPrefix, vendorNamespace));
                    PT.SetFeature(FT_JobDeviceMarigin, ft_dynmargin_borderless);
                }
                // Legacy DocumentMargins == Alternate
                else if (isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_DocumentMargins), OPT_DocumentMargins_Alternate))
                {
                    // Only this case pairs a non-zero target with a non-numbered option,
                    // MarginEdgeToEdge. A ticket asking for Margin0 therefore still gets
                    // ScaleDown, because 0 < 48.
                    targetMargin = 48; //5mm is suitable for given margin option (HP System driver platform)
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_dynmargin_alter = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDeviceMarigin, vendorPrefix, vendorNamespace);
                    ft_dynmargin_alter.SetOption(OPT_MarginEdgeToEdge, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_MarginEdgeToEdge, vendorPrefix, vendorNamespace));
                    PT.SetFeature(FT_JobDeviceMarigin, ft_dynmargin_alter);
                }
                else if (isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobMarginsLayout), OPT_JobMarginsLayout_Oversize) ||
                         isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobMarginsLayout), OPT_JobMarginsLayout_ClipContentsByMargins))
                {
                    targetMargin = 0;
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_dynmargin_oversize = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDeviceMarigin, vendorPrefix, vendorNamespace);
                    ft_dynmargin_oversize.SetOption(OPT_Margin0, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin0, vendorPrefix, vendorNamespace));
                    PT.SetFeature(FT_JobDeviceMarigin, ft_dynmargin_oversize);
                }
                else
                {
                    // Without a CID in the ticket nothing is replaced and the target stays 0, so
                    // ScaleDown is never forced on this path.
                    if (!string.IsNullOrEmpty(PT.GetSubProperty(PROP_UCDEProperties, PROP_CID, vendorNamespace)?.GetValue()))
                    {
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_dynmargin_else = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDeviceMarigin, vendorPrefix, vendorNamespace);
                        // Product dyMargin values other than 70, 100 and 118, for example 50, fall
                        // back to Margin0 with target 0.
                        if (_productInfo.dyMargin == 70)
                        {
                            targetMargin = 70;
                            ft_dynmargin_else.SetOption(OPT_Margin70, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin70, vendorPrefix, vendorNamespace));
                        }
                        else if (_productInfo.dyMargin == 100)
                        {
                            targetMargin = 100;
                            ft_dynmargin_else.SetOption(OPT_Margin100, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin100, vendorPrefix, vendorNamespace));
                        }
                        else if (_productInfo.dyMargin == 118)
                        {
                            targetMargin = 118;
                            ft_dynmargin_else.SetOption(OPT_Margin5mm, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin5mm, vendorPrefix, vendorNamespace));
                        }
                        else
                        {
                            targetMargin = 0; //default
                            ft_dynmargin_else.SetOption(OPT_Margin0, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_Margin0, vendorPrefix, vendorNamespace));
                        }
                        PT.SetFeature(FT_JobDeviceMarigin, ft_dynmargin_else);
                    }
                }

                // Example: the ticket selects Margin70 (70) and the product dyMargin is 100, so
                // the target is 100. Since 70 < 100, ScaleDown is set unless it is already
                // selected. With Margin100 against a target of 70 nothing is added.
                if(ptMargin < targetMargin)
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaFeature jobDynamicLayoutAdjustmentFt = PT.GetFeature(FT_JobDynamicLayoutAdjustment, vendorNamespace);
                    // An existing ScaleDown selection is kept. A missing feature or any other
                    // option, such as Clip, is replaced with a new vendor feature selecting
                    // ScaleDown.
                    if (jobDynamicLayoutAdjustmentFt == null || !isSelectedOptionInPT(jobDynamicLayoutAdjustmentFt, OPT_ScaleDown))
                    {
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ft_job_dynamic_layout = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_JobDynamicLayoutAdjustment, vendorPrefix, vendorNamespace);
                        ft_job_dynamic_layout.SetOption(OPT_ScaleDown, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_ScaleDown, vendorPrefix, vendorNamespace));
                        PT.SetFeature(FT_JobDynamicLayoutAdjustment, ft_job_dynamic_layout);
                    }
                }

            }
        }

        /* For ARSS, Additional Depth property for Tray option is necessary. */
        private bool availablePropertyForTrayInfoInPC()
        {
            bool bSearchTraySubProperty = false;
            if(PT != null && PC != null)
            {
                // The check runs only when the ticket selects AutoRotate or LFP_AUTOMATIC.
                // Otherwise the result is false, and HandlingInFilterContext takes the disable
                // path.
                if (isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_PageRotate), OPT_AutoRotate) || 
                    isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_PageInputBin), OPT_LFP_AUTOMATIC))
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature jobInputBinFt = PC.GetFeatureByKeyName(FT_PageInputBin) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature;
                    if (jobInputBinFt != null)
                    {
                        foreach (IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption option in jobInputBinFt.GetOptions() as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOptionsCollection)
                        {
                            // The flag also ends the outer loop once any option qualifies, so at
                            // most one qualifying option is inspected.
                            if (bSearchTraySubProperty) break;
                            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption castedOption = option as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption;
                            // Device-constrained bin options are ignored. Any property other than
                            // DisplayName on an unconstrained option makes the result true.
                            if (castedOption.Constrained != IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.PrintSchemaConstrainedSetting.Device)
                            {
                                foreach (IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaProperty p in castedOption.Properties)
                                {
                                    if (p.Name != "DisplayName")
                                    {
                                        bSearchTraySubProperty = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bSearchTraySubProperty;
        }

        private void addARSSPropertyToAutoRotateOption()
        {
            if(PT != null && PC != null)
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption jobAutoRotatePolicy = PT.GetFeature(FT_PageRotate, vendorNamespace)?.SelectedOption;
                // Only a selected AutoRotate option gains tray data. A missing PageRotate feature
                // or any other option leaves the ticket unchanged.
                if (jobAutoRotatePolicy != null && !string.IsNullOrEmpty(jobAutoRotatePolicy.Name) && jobAutoRotatePolicy.Name == OPT_AutoRotate)
                {
                    // if not existing
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature jobInputBinFt = PC.GetFeatureByKeyName(FT_PageInputBin) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature;
                    if (jobInputBinFt != null)
                    {
                        foreach (IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption option in jobInputBinFt.GetOptions() as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOptionsCollection)
                        {
                            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption castedOption = option as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption;
                            if (castedOption.Constrained != IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.PrintSchemaConstrainedSetting.Device)
                            {
                                // Builds one vendor property per unconstrained bin option, named
                                // after that option. Every non-DisplayName property becomes its
                                // sub-property, and the property is attached only if at least one
                                // was copied.
                                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty optionSubProperty = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(castedOption.Name, vendorPrefix, vendorNamespace, typeof(string), null);
                                bool bExist = false;
                                foreach (IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaProperty p in castedOption.Properties)
                                {
                                    if (p.Name != "DisplayName")
                                    {
                                        bExist = true;
                                        optionSubProperty.AddSubProperty(p);
                                    }
                                }

                                if (bExist)
                                {
                                    jobAutoRotatePolicy.AddProperty(castedOption.Name, optionSubProperty);
                                }
                            }
                        }

                        // The feature is rebuilt around the same option object even when no option
                        // gained properties, so the ticket still selects AutoRotate.
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ftAutoRotate = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_PageRotate, vendorPrefix, vendorNamespace);
                        ftAutoRotate.SetOption(jobAutoRotatePolicy.Name, jobAutoRotatePolicy);
                        PT.SetFeature(FT_PageRotate, ftAutoRotate);
                    }
                }
            }
        }

        private void setARSSDisabled()
        {
            if( PT != null && PC != null)
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption jobAutoRotatePolicy = PT.GetFeature(FT_PageRotate, vendorNamespace)?.SelectedOption;
                // AutoRotate becomes NoRotation whenever the tray check failed, independent of the
                // input-bin change below.
                if (jobAutoRotatePolicy != null && !string.IsNullOrEmpty(jobAutoRotatePolicy.Name) && jobAutoRotatePolicy.Name == OPT_AutoRotate)
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ftAutoRotate = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_PageRotate, vendorPrefix, vendorNamespace);
                    ftAutoRotate.SetOption(OPT_NoRotation, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_NoRotation, vendorPrefix, vendorNamespace));
                    PT.SetFeature(FT_PageRotate, ftAutoRotate);
                }
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption jobInputBin = PT.GetFeature(FT_PageInputBin, pskNamespace)?.SelectedOption; //Microsoft-defined ns
                if (jobInputBin != null && !string.IsNullOrEmpty(jobInputBin.Name))
                {
                    // The capabilities' LFP_AUTO option is unconstrained first, in PC itself. The
                    // ticket's bin is then replaced with LFP_AUTO even if PC has no such option.
                    if (jobInputBin.Name == OPT_LFP_AUTOMATIC)
                    {
                        // make sure option 'LFP_AUTO' is not constrained.
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature jobInputBinFt = PC.GetFeatureByKeyName(FT_PageInputBin) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaCapabilitiesFeature;
                        if (jobInputBinFt != null)
                        {
                            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption option = jobInputBinFt.GetOption(OPT_LFP_AUTO, vendorNamespace) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption;
                            if (option != null)
                            {
                                if (option.Constrained != IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.PrintSchemaConstrainedSetting.None)
                                {
                                    option.Constrained = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.PrintSchemaConstrainedSetting.None;
                                }
                            }
                        }
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature ftInputBin = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature.CreateFeature(FT_PageInputBin, pskPrefix, pskNamespace);
                        // The new feature uses the psk namespace, while its LFP_AUTO option uses
                        // the vendor namespace.
                        ftInputBin.SetOption(OPT_LFP_AUTO, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_LFP_AUTO, vendorPrefix, vendorNamespace));
                        PT.SetFeature(FT_PageInputBin, ftInputBin);
                    }
                }
            }
        }

        /* Almost of ARSS-related properties are gotten from Print-Capabilities.  
         * It should be valid information all the time. */
        private void printerAttributeToPt()
        {
            if(PT != null)
            {
                // empty the subproperty
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaProperty existingPrinterAttributes =  PT.GetProperty(PROP_PrinterAttributes, vendorNamespace);
                // Any earlier PrinterAttributes is removed, so repeated calls rebuild it from
                // ProductInfo instead of adding to it.
                if(existingPrinterAttributes != null)
                {
                    PT.RemoveProperty(PROP_PrinterAttributes);
                }

                // PrinterAttribute properties are from CID Definitions therefore namespace is vendor owned.
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaProperty property_attributes = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes, vendorPrefix, vendorNamespace, typeof(string),null);
                // Sub-properties are added only if the new property was accepted; otherwise the
                // ticket ends with no PrinterAttributes at all.
                if (PT.AddProperty(PROP_PrinterAttributes, property_attributes) == IXVEVO.OneDriver.V4.IPC.HP_IPC_RESULT.HP_IPC_OK)
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_datatype = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty("DataType", vendorPrefix, vendorNamespace, typeof(string), "String");
                    PT.AddSubProperty(PROP_PrinterAttributes, "DataType",attr_datatype);

                    // RefDevCap and RefManualType appear only when the CID element supplied them.
                    if (!string.IsNullOrEmpty(_productInfo.devCapCategory))
                    {
                        var attr_refDevCap = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_RefDevCap, vendorPrefix, vendorNamespace, typeof(string), _productInfo.devCapCategory);
                        PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_RefDevCap, attr_refDevCap);
                    }

                    if (!string.IsNullOrEmpty(_productInfo.manualDuplexType))
                    {
                        var attr_refManualType = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_RefManualType, vendorPrefix, vendorNamespace, typeof(string), _productInfo.manualDuplexType);
                        PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_RefManualType, attr_refManualType);
                    }
                    // These values are written whenever the property was added, using ProductInfo
                    // values even when setProductInfo found nothing. Booleans become "True" or
                    // "False", and enums are written as their names.
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_dyMargin = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_DyMargin, vendorPrefix, vendorNamespace, typeof(int), _productInfo.dyMargin);
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_DyMargin, attr_dyMargin);
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_outDirection = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_OutDirection, vendorPrefix, vendorNamespace, typeof(string), _productInfo.outDirection.ToString());
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_OutDirection, attr_outDirection);
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_rotateForLand = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_RotateForLand, vendorPrefix, vendorNamespace, typeof(string), _productInfo.rotateForLand ? "True" : "False");
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_RotateForLand, attr_rotateForLand);
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_supportSnapping = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_SupportSnapping, vendorPrefix, vendorNamespace, typeof(string), _productInfo.supportSnapping ? "True" : "False");
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_SupportSnapping, attr_supportSnapping);

                    // The CID goes into the attributes only for a non-RQueue ticket.
                    if(!_IsRQueue)
                    {
                        IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_cid = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_CID, vendorPrefix, vendorNamespace, typeof(string), _productInfo.CID);
                        PT.AddSubProperty(PROP_PrinterAttributes, PROP_CID, attr_cid);
                    }

                    // only bring with CIDDefinitions.xml
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_roamDocumentType = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_RoamDocumentType, vendorPrefix, vendorNamespace, typeof(string), _productInfo.roamDocumentType.ToString());
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_RoamDocumentType, attr_roamDocumentType);
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty attr_remoteDeliveryType = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_PrinterAttributes_RemoteDeliveryType, vendorPrefix, vendorNamespace, typeof(string), _productInfo.remoteDeliveryType.ToString());
                    PT.AddSubProperty(PROP_PrinterAttributes, PROP_PrinterAttributes_RemoteDeliveryType, attr_remoteDeliveryType);
                }
            }
        }

        /* This parameter variable is deleted immediately after starting the RQ Filter. */
        private void jobVarsPropertyToParam()
        {
            // Nothing happens without a JobVars property. An empty PIN or password is not copied,
            // and each copy becomes a vendor string ParameterInit.
            if (PT != null && PT.GetProperty(PROP_JobVars, vendorNamespace) != null)
            {
                string pin = PT.GetSubProperty(PROP_JobVars, PROP_JobVars_PIN, vendorNamespace)?.GetValue();
                if (!string.IsNullOrEmpty(pin))
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter p = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter.CreateParameterInit(PARAM_JobStoragePIN, vendorPrefix, vendorNamespace, typeof(string), pin);
                    PT.AddParameterInit(PARAM_JobStoragePIN, p);
                }

                string password = PT.GetSubProperty(PROP_JobVars, PROP_JobVars_Password, vendorNamespace)?.GetValue();
                if (!string.IsNullOrEmpty(password))
                {
                    IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter p = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaParameter.CreateParameterInit(PARAM_JobStoragePassword, vendorPrefix, vendorNamespace, typeof(string), password);
                    PT.AddParameterInit(PARAM_JobStoragePassword, p);
                }
            }

        }

        private void makeDocumentStartPJLProperty()
        {
            if (PT != null)
            {
                // PJLCount names the sub-properties PJL1, PJL2 and so on; a value still at 1 means
                // no command was added.
                int PJLCount = 1;
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaProperty jobVars = PT.GetProperty(PROP_JobVars, vendorNamespace);
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty documentStartPJL = PT.GetProperty(PROP_DocumentStartPJL,vendorNamespace) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty;
                
                if(documentStartPJL != null)
                {
                    // Any existing DocumentStartPJL is removed even when no replacement is added
                    // later, so earlier commands do not carry over.
                    PT.RemoveProperty(PROP_DocumentStartPJL);
                }

                documentStartPJL = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(PROP_DocumentStartPJL, vendorPrefix, vendorNamespace, typeof(string), null);

                // Without JobVars no PJL lines are built, and the property is not re-added.
                if (jobVars != null && documentStartPJL != null)
                {
                    var dataType = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty("DataType", vendorPrefix, vendorNamespace, typeof(string), "String");
                    documentStartPJL.AddSubProperty(dataType);

                    /* use Username value for private or secured job operation */
                    if (!isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStoragePrivateSecure), OPT_PrivateSecureOff) && 
                        !isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStorageUserName), OPT_UserNameCurrent))
                    {
                        // A missing JobStoragePrivateSecure or JobStorageUserName feature counts
                        // as not selected, so the user name is written in that case too.
                        string userName = PT.GetSubProperty(PROP_JobVars, PROP_JobVars_UserName, vendorNamespace)?.GetValue();
                        if (!string.IsNullOrEmpty(userName))
                        {
                            var p = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty("PJL" + (PJLCount++).ToString(), vendorPrefix, vendorNamespace, typeof(string), "@PJL SET USERNAME=\"" + sanitizePJLValue(userName) + "\"");
                            documentStartPJL.AddSubProperty(p);
                        }
                    }

                    /* use JobName value for private or secured job operation */
                    if (!isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStoragePrivateSecure), OPT_PrivateSecureOff) && 
                        !isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStorageJobName), OPT_JobNameAuto))
                    {
                        string jobName = PT.GetSubProperty(PROP_JobVars, PROP_JobVars_JobName, vendorNamespace)?.GetValue();
                        if (!string.IsNullOrEmpty(jobName))
                        {
                            var p = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty("PJL" + (PJLCount++).ToString(), vendorPrefix, vendorNamespace, typeof(string), "@PJL SET JOBNAME=\"" + sanitizePJLValue(jobName) + "\"");
                            documentStartPJL.AddSubProperty(p);
                        }
                    }

                    /* use PIN value for private job operation which needs HOLDKEY value */
                    if (isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStoragePrivateSecure), OPT_PrivateSecurePINtoPrint))
                    {
                        // Example: a user name "user1", an automatic job name, and PINtoPrint with
                        // a non-empty PIN give PJL1 USERNAME and PJL2 HOLDKEY, and PJLCount ends
                        // at 3.
                        string szPIN = PT.GetSubProperty(PROP_JobVars, PROP_JobVars_PIN, vendorNamespace)?.GetValue();

                        if (!string.IsNullOrEmpty(szPIN))
                        {
                            var p = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty("PJL" + (PJLCount++).ToString(), vendorPrefix, vendorNamespace, typeof(string), "@PJL SET HOLDKEY=\"" + sanitizePJLValue(szPIN) + "\"");
                            documentStartPJL.AddSubProperty(p);
                        }
                    }

                }

                // DataType alone does not count. The property is added only when at least one
                // command line was built.
                if (PJLCount > 1)
                {
                    PT.AddProperty(PROP_DocumentStartPJL, documentStartPJL);
                }
            }
        }

        /* keep a value inside one quoted PJL command */
        private static string sanitizePJLValue(string value)
        {
            // Removes double quotes, carriage returns and line feeds, so a"b\r\nc becomes abc. A
            // null value returns null.
            return value?.Replace("\"", "").Replace("\r", "").Replace("\n", "");
        }

        private void jobStoreToPt()
        {
            var jobStorage = PT.GetFeature(FT_JobStorage, vendorNamespace) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature;
            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaOption selectedJobStorage = jobStorage?.SelectedOption;
            // Runs only when JobStorage has a named selected option. That option is then made to
            // follow the private/secure choice and is changed only when it differs.
            if (selectedJobStorage != null && !string.IsNullOrEmpty(selectedJobStorage.Name))
            {
                IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaFeature ft = PT.GetFeatureWithoutPrefix(FT_JobStoragePrivateSecure);
                // PINtoPrint or EncryptJob with JobStorageStore On gives StoreJob; with Store off
                // or missing it gives PersonalJob. Any other private/secure choice, including a
                // missing feature, gives JobStorageOff.
                if (isSelectedOptionInPT(ft, OPT_PrivateSecurePINtoPrint) || isSelectedOptionInPT(ft, OPT_PrivateSecureEncryptJob))
                {
                    if (isSelectedOptionInPT(PT.GetFeatureWithoutPrefix(FT_JobStorageStore), OPT_On))
                    {
                        // need to job store
                        if (selectedJobStorage.Name != OPT_JobStorageStoreJob)
                        {
                            jobStorage.SetOption(OPT_JobStorageStoreJob, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_JobStorageStoreJob, vendorPrefix, vendorNamespace));
                        }
                    }
                    else
                    {
                        if (selectedJobStorage.Name != OPT_JobStoragePersonalJob) // need to proof not job store
                        {
                            jobStorage.SetOption(OPT_JobStoragePersonalJob, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_JobStoragePersonalJob, vendorPrefix, vendorNamespace));
                        }
                    }
                }
                else
                {
                    if (selectedJobStorage.Name != OPT_JobStorageOff) // need to proof not job store
                    {
                        jobStorage.SetOption(OPT_JobStorageOff, IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaOption.CreateOption(OPT_JobStorageOff, vendorPrefix, vendorNamespace));
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null feature, a missing selected option, a different name, or any
        /// exception while reading the selection. Names compare case-sensitively.
        /// </summary>
        private bool isSelectedOptionInPT(IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces.IPrintSchemaFeature feature, string selectedOptinName)
        {
            bool isSelected = false;
            if (feature != null)
            {
                try
                {
                    if (feature.SelectedOption?.Name == selectedOptinName)
                    {
                        isSelected = true;
                    }
                }
                catch(Exception)
                {
                }
            }
            return isSelected;
        }

        #endregion

        
    }
}
