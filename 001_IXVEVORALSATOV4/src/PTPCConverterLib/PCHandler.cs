/*
 * Adjusts a print capabilities document in place and reads a print ticket while doing so. Callers
 * build the handler with the capabilities, and optionally a ticket, and then call its public
 * steps. SetFeatuesAndParamsByDevCaps clears constraints, sets properties and sets the default
 * ticket. PostProcessingByRule enables or disables options through XML rules whose conditions are
 * all checked before any change is made. HandlingInIntPT and HandlingInFilterContext pick a
 * default page size and add a ticket's UserForm page size. HandlingInCaching and
 * MergeStringResourceToStringsCluster remove entries and write display strings into numbered
 * string-cluster features.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting;
using IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces;

namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    internal class PCHandler : IPostProcessing
    {
        /// <summary>
        /// Prefix and namespace given to every feature, option and property this class creates
        /// outside the keyword namespace, including option properties whose prefix is not psk.
        /// </summary>
        internal const string vendorPrefix = "ns0000";

        internal const string vendorNamespace = "http://schemas.hp.com/ptpc/2006/1";

        /// <summary>
        /// Keyword prefix and namespace. In SetFeatuesAndParamsByDevCaps only a property prefix
        /// equal to this exact string selects this namespace.
        /// </summary>
        internal const string pskPrefix = "psk";

        internal const string pskNamespace = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

        /// <summary>
        /// Framework namespace, wrapped in psfNS, which is used to match Feature, Option, Property
        /// and Value elements inside rule XML.
        /// </summary>
        internal const string psfPrefix = "psf";

        internal const string psfNamespace = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        private const string FT_PageMediaSize = "PageMediaSize";
        private const string FT_JobLocale = "JobLocale";
        private const string OPT_PageMediaSize_Letter = "NorthAmericaLetter";
        private const string OPT_PageMediaSize_A4 = "ISOA4";
        /// <summary>
        /// Page size options whose names start with this text are treated as user-defined forms:
        /// they are removed before caching and copied from the ticket into the capabilities.
        /// </summary>
        private const string OPT_StartWith_UserForm = "UserForm";

        private const string FT_JobStringsCluster = "JobStringsCluster";

        /// <summary>
        /// Ticket read for the selected page size and job locale. It stays null when the
        /// one-argument constructor is used.
        /// </summary>
        private PrintSchemaTicket PT;

        private PrintSchemaCapabilities PC;

        private IXVEVO.RALSATO.V4.PTPCConverterLib.ProductInfo _productInfo;

        /// <summary>
        /// Chains to the capabilities-only constructor first, so the capabilities are stored before
        /// the ticket.
        /// </summary>
        public PCHandler(PrintSchemaTicket pt, PrintSchemaCapabilities pc) : this(pc)
        {
            this.PT = pt;
        }

        private XNamespace psfNS = XNamespace.Get(psfNamespace);

        /// <summary>
        /// Leaves the ticket null. HandlingInIntPT then does nothing, because its ticket checks use
        /// null-conditional access and compare with true.
        /// </summary>
        public PCHandler(PrintSchemaCapabilities pc)
        {
            this.PC = pc;
        }

        /// <summary>
        /// Applies device-capability settings in four independent passes: enabling options, setting
        /// parameter properties, adding option properties, and replacing the default ticket. Each
        /// pass is skipped when its input is null, and the whole method does nothing when the
        /// capabilities are null.
        /// </summary>
        public void SetFeatuesAndParamsByDevCaps(NameValueCollection enabledFeatureSets, List<KeyValuePair<string, KeyValuePair<string, string>>> paramSets, 
            List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> optionPropertySets, XElement productDefaultTicket = null)
        {
            if (this.PC != null)
            {
                if (enabledFeatureSets != null)
                {
                    // Enumerating a NameValueCollection yields its keys. Each key is a feature
                    // name and its values name the options to enable. Keys that match no feature
                    // are ignored.
                    foreach (var item in enabledFeatureSets)
                    {
                        var feature = this.PC.GetFeatureWithoutPrefix(item.ToString()) as PrintSchemaCapabilitiesFeature;
                        if(feature != null)
                        {
                            // A feature key added with a null value has no values and is read as a
                            // single null entry. It enables every option of the feature instead of
                            // a listed subset.
                            var arrOption = enabledFeatureSets.GetValues(item.ToString()) ?? new string[] { null };
                            if (arrOption != null)
                            {
                                if(arrOption[0] == null)
                                {
                                    foreach(var option in (feature.GetOptions() as PrintSchemaOptionsCollection))
                                    {
                                        (option as PrintSchemaOption).Constrained = PrintSchemaConstrainedSetting.None;           
                                    }
                                }
                                else
                                {
                                    foreach(var opt in arrOption)
                                    {
                                        PrintSchemaOption targetedOption = null;
                                        // A leading @ means the rest is not an option name but a
                                        // property match, passed to the same lookup that
                                        // processEnableOrDisable feeds with name=value text.
                                        if(!opt.StartsWith("@"))
                                        {
                                            targetedOption = feature.GetOptionWithoutPrefix(opt) as PrintSchemaOption;
                                        }
                                        else
                                        {
                                            targetedOption = feature.GetOptionWithPropertyNameValue(opt.Substring(1)) as PrintSchemaOption;
                                        }
                                        // Options that are not found are skipped. Options that are
                                        // not listed keep whatever constraint they already had, so
                                        // this pass only ever clears constraints.
                                        if (targetedOption != null)
                                        {
                                            targetedOption.Constrained = PrintSchemaConstrainedSetting.None;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (paramSets != null)
                {
                    foreach (var item in paramSets)
                    {
                        // Each entry names a parameter and carries one property name/value pair,
                        // which is always written in the keyword namespace. Unknown parameters are
                        // ignored.
                        var parameter = this.PC.GetParameterDef(item.Key) as PrintSchemaParameter;
                        if (parameter != null)
                        {
                            var property = item.Value;
                            parameter.SetProperty(property.Key, property.Value, pskNamespace);                          
                        }
                    }
                }

                if (optionPropertySets != null)
                {
                    foreach (var item in optionPropertySets)
                    {
                        string featureName = null;
                        string optionName = null;
                        // Keys have the form Feature/Option. A key without a slash is skipped, and
                        // with more slashes only the first two parts are used.
                        var featureOption = item.Key.Split('/');
                        if(featureOption.Length > 1)
                        {
                            featureName = featureOption[0];
                            optionName = featureOption[1];
                            var feature = this.PC.GetFeatureWithoutPrefix(featureName) as PrintSchemaCapabilitiesFeature;
                            if(feature != null)
                            {
                                var option = feature.GetOptionWithoutPrefix(optionName) as PrintSchemaOption;
                                if (option != null)
                                {
                                    var propertyDefinition = item.Value;
                                    // The value nests a property name with a pair of value type
                                    // and value. The type is passed straight to CreateProperty.
                                    var propertyValueType = propertyDefinition.Value.Key;
                                    var propertyValue = propertyDefinition.Value.Value;
                                    string propertyNameOnly = null;
                                    string propertyNSPrefix = null;
                                    // The property name may carry a prefix. For example, psk:Foo
                                    // becomes name Foo in the keyword namespace, while x:Foo or
                                    // plain Foo becomes Foo in the vendor namespace.
                                    var propertyTokens = propertyDefinition.Key.Split(':');
                                    if (propertyTokens.Length > 1)
                                    {
                                        propertyNSPrefix = propertyTokens[0];
                                        propertyNameOnly = propertyTokens[1];
                                    }
                                    else
                                    {
                                        propertyNameOnly = propertyTokens[0];
                                    }
                                    PrintSchemaProperty property = null;
                                    if (!string.IsNullOrEmpty(propertyNSPrefix) && propertyNSPrefix == pskPrefix)
                                    {
                                        property = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(propertyNameOnly, 
                                            pskPrefix, pskNamespace, propertyValueType, propertyValue);
                                    }
                                    else
                                    {
                                        property = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaProperty.CreateProperty(propertyNameOnly, 
                                            vendorPrefix, vendorNamespace, propertyValueType, propertyValue);
                                    }
                                    // The option stores the property under its bare name, without
                                    // the prefix.
                                    option.AddProperty(propertyNameOnly, property);
                                }
                            }
                        }
                    }
                }

                if (productDefaultTicket != null)
                {
                    PrintSchemaTicket pt = null;
                    XmlDocument doc = new XmlDocument();
                    // The XElement is re-parsed into an XmlDocument because the ticket wrapper is
                    // built from an XmlNode.
                    doc.Load(productDefaultTicket.CreateReader());
                    pt = new PrintSchemaTicket(doc.DocumentElement, true);
                    this.PC.SetDefaultTicket(pt);
                }
                else
                {
                    // With no product default, null is passed, so the capabilities are explicitly
                    // left without a default ticket.
                    this.PC.SetDefaultTicket(null);
                }
            }
        }

        /// <summary>
        /// Copies the namespace declarations visible on the given element onto the capabilities
        /// root, as xmlns attributes and in its namespace manager, so the prefixes it uses can be
        /// resolved there.
        /// </summary>
        public void LoadNamespaceFromCap2PC(XElement devCap2PCElement)
        {
            var nsMgr = this.PC.GetNamespaceManager();
            XPathNavigator navPT = XDocument.Load(devCap2PCElement.CreateReader()).CreateNavigator();
            // Moves to the first element, the root of the loaded copy, so that scope lookup sees
            // its declarations.
            navPT.MoveToFollowing(XPathNodeType.Element);

            var namespaces = navPT.GetNamespacesInScope(XmlNamespaceScope.All);
            foreach (var ns in namespaces.Keys)
            {
                // Skips the default namespace (empty prefix), any prefix starting with xml, and
                // any prefix that the capabilities already resolve, so existing bindings are never
                // overwritten.
                if (string.IsNullOrEmpty(ns) || ns.StartsWith("xml") || !string.IsNullOrEmpty(nsMgr.LookupNamespace(ns)))
                {
                    continue;
                }
                ((XmlElement)this.PC.XmlNode).SetAttribute(string.Concat("xmlns:", ns), namespaces[ns]);
                PC.NamespaceManager.AddNamespace(ns, namespaces[ns]);
            }
        }

        /// <summary>
        /// Acts only when the ticket selects a UserForm page size that the capabilities do not
        /// list. In that case handlePageMediaSize fills in a default and adds the missing option.
        /// </summary>
        public void HandlingInIntPT()
        {
            if (this.PC != null)
            {
                // Comparing the nullable result with true turns every null step, including a
                // missing ticket, into false.
                if((this.PT?.Features?.ContainsKey(FT_PageMediaSize)) == true)
                {
                    string intPssSelectedOption = this.PT.Features[FT_PageMediaSize]?.SelectedOption?.Name;
                    if(!string.IsNullOrEmpty(intPssSelectedOption) && intPssSelectedOption.StartsWith(OPT_StartWith_UserForm))
                    {
                        if ((this.PC.Features?.ContainsKey(FT_PageMediaSize)) == true)
                        {
                            if (this.PC.Features[FT_PageMediaSize]?.Options != null && !this.PC.Features[FT_PageMediaSize].Options.Any(opt => opt.Name == intPssSelectedOption))
                            {
                                handlePageMediaSize();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs page size handling unconditionally, unlike HandlingInIntPT, which first checks
        /// whether the ticket's user form is missing.
        /// </summary>
        public void HandlingInFilterContext()
        {
            handlePageMediaSize();
        }

        /// <summary>
        /// Removes UserForm page sizes, the PageImageableSize property, the PageDevmodeSnapshot
        /// parameter, JobLocale and string clusters 0 to 2 from the capabilities.
        /// </summary>
        public void HandlingInCaching()
        {
            removeUserForms();
            removePageImageableSize();
            removePCSizeWithDuplicatedFeatures();
        }

        /// <summary>
        /// Applies rule elements of the form
        /// PostProcessings/PostProcessing[target=PrintCapabilities]/Processing[type], but only for
        /// PostProcessing elements whose conditions all hold.
        /// </summary>
        public void PostProcessingByRule(XElement devCapsToPc)
        {
            if(this.PC != null && devCapsToPc != null)
            {
                var ppElement = devCapsToPc.Elements("PostProcessings")?.Elements("PostProcessing")?.Where(x => x.Attribute("target")?.Value == "PrintCapabilities");
                var eleProcessings = new List<KeyValuePair<string, XElement>>();
                // Every rule's conditions are evaluated here, before any processing runs, so an
                // enable or disable from one rule cannot change whether a later rule matches.
                foreach(var pp in ppElement)
                {
                    if(satisfyConditions(pp))
                    {
                        foreach(var p in pp.Elements("Processing"))
                        {
                            eleProcessings.Add(new KeyValuePair<string, XElement>(p.Attribute("type")?.Value, p));
                        }
                    }
                }
                foreach(var p in eleProcessings)
                {
                    // Only the types disable and enable act. Any other type, or a missing type
                    // (null key), is collected but ignored.
                    if(p.Key == "disable")
                    {
                        processEnableOrDisable(false, p.Value);
                    }
                    else if (p.Key == "enable")
                    {
                        processEnableOrDisable(true, p.Value);
                    }
                }
            }
        }

        /// <summary>
        /// For each resource key, searches JobStringsCluster0 to JobStringsCluster8 for an option
        /// with that name and sets its DisplayName. Keys that are not found are gathered into one
        /// new cluster feature.
        /// </summary>
        public void MergeStringResourceToStringsCluster(List<KeyValuePair<string, string>> stringRes)
        {
            if(this.PC != null && stringRes != null)
            {
                List<KeyValuePair<string,string>> needToBeAddedStrItems = new List<KeyValuePair<string,string>>();
                bool addNewJobClusterStrFeature = false;
                string newStrFeatureName = FT_JobStringsCluster;
                foreach (var stringResItem in stringRes)
                {
                    // Clusters that exist but lack the option are passed over. The search stops at
                    // the first missing index, so any clusters after a gap are never searched.
                    for (int i = 0; i < 9; i++)
                    {
                        var targetStrClustFeatName = FT_JobStringsCluster + i.ToString();
                        var targetStrClustFeature = this.PC.GetFeatureByKeyName(targetStrClustFeatName) as PrintSchemaCapabilitiesFeature;
                        if(targetStrClustFeature != null)
                        {
                            var resStrOpts = targetStrClustFeature.GetOptions() as PrintSchemaOptionsCollection;
                            if(resStrOpts.Count<IPrintSchemaOption>() > 0)
                            {
                                var strOpt = resStrOpts.FirstOrDefault<PrintSchemaOption>(opt => opt.Name == stringResItem.Key);
                                if(strOpt != null)
                                {
                                    strOpt.SetProperty("DisplayName", stringResItem.Value, pskNamespace);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            needToBeAddedStrItems.Add(stringResItem);
                            if(addNewJobClusterStrFeature)
                            {
                                break;
                            }
                            else
                            {
                                addNewJobClusterStrFeature = true;
                                newStrFeatureName += i.ToString();
                                break;
                            }
                        }
                    }
                }

                // One new PickOne feature holds all queued items. Each option is named by its
                // resource key and carries a keyword-namespace DisplayName property with the
                // string value.
                if(addNewJobClusterStrFeature && needToBeAddedStrItems.Count > 0)
                {
                    var newStrFeature = PrintSchemaCapabilitiesFeature.CreateFeature(newStrFeatureName, 
                        vendorPrefix, vendorNamespace, PrintSchemaSelectionType.PickOne, "Strings", false);
                    foreach(var strItem in needToBeAddedStrItems)
                    {
                        var strOption = PrintSchemaOption.CreateOption(strItem.Key, vendorPrefix, vendorNamespace, "");
                        var strvalueProperty = PrintSchemaProperty.CreateProperty("DisplayName", 
                            pskPrefix, pskNamespace, typeof(string), strItem.Value);
                        strOption.AddProperty("displayName", strvalueProperty);
                        newStrFeature.SetOption(strItem.Key, strOption);
                    }
                    PC.AddFeature(newStrFeatureName, newStrFeature); 
                }
            }
        }

        /// <summary>
        /// Sets the constraint of the options listed under each psf Feature element: None when
        /// enabling, Device when disabling. Features that the capabilities lack are skipped.
        /// </summary>
        private void processEnableOrDisable(bool isEnable, XElement disableElements)
        {
            if(this.PC != null && disableElements != null)
            {
                foreach(var e in disableElements.Descendants(psfNS + "Feature"))
                {
                    string featureName = e.Attribute("name").Value;
                    var feature = this.PC.GetFeatureByKeyName(featureName) as PrintSchemaCapabilitiesFeature;
                    if(feature != null)
                    {
                        var optionNames = e.Elements(psfNS + "Option");
                        PrintSchemaConstrainedSetting enableStatus = isEnable ? PrintSchemaConstrainedSetting.None : PrintSchemaConstrainedSetting.Device;
                        // A Feature element with no Option children applies the change to every
                        // option of that feature.
                        if(optionNames.Count() == 0)
                        {
                            foreach(PrintSchemaOption option in feature.GetOptions() as PrintSchemaOptionsCollection)
                            {
                                if (option.Constrained != enableStatus)
                                {
                                    option.Constrained = enableStatus;
                                }
                            }
                        }
                        else
                        {
                            foreach (var option in optionNames)
                            {
                                // An Option child is matched by its name attribute when it has
                                // one. Otherwise it is matched through its ScoredProperty, or its
                                // Property if there is no ScoredProperty.
                                string optionName = option.Attribute("name")?.Value;
                                if(!string.IsNullOrEmpty(optionName))
                                {
                                    var targetOption = feature.GetOption(optionName) as PrintSchemaOption;
                                    if (targetOption != null && targetOption.Constrained != enableStatus)
                                    {
                                        targetOption.Constrained = enableStatus;
                                    }
                                }
                                else
                                {
                                    var propElement = option.Element(psfNS + "ScoredProperty");
                                    if(propElement == null)
                                    {
                                        propElement = option.Element(psfNS + "Property");
                                    }
                                    if (propElement != null)
                                    {
                                        string propertyOnlyName = null;
                                        // The property name loses any prefix before its value is
                                        // appended. For example, name ns:Bar with Value Baz
                                        // produces the lookup text Bar=Baz.
                                        var tokens = propElement.Attribute("name")?.Value.Split(':');
                                        var propValue = propElement.Element(psfNS + "Value")?.Value;
                                        if(tokens != null)
                                        {
                                            if(tokens.Length > 1)
                                            {
                                                propertyOnlyName = tokens[1];
                                            }
                                            else
                                            {
                                                propertyOnlyName = tokens[0];
                                            }
                                        }
                                        if(!string.IsNullOrEmpty(propertyOnlyName) && !string.IsNullOrEmpty(propValue))
                                        {
                                            optionName = string.Format("{0}={1}", propertyOnlyName, propValue);
                                        }
                                        // When the name or the value is empty, no name=value text
                                        // is built, and the lookup receives the option's empty
                                        // name attribute.
                                        var targetOption = feature.GetOptionWithPropertyNameValue(optionName) as PrintSchemaOption;
                                        if (targetOption != null && targetOption.Constrained != enableStatus)
                                        {
                                            targetOption.Constrained = enableStatus;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when there is at least one Condition and every condition passes. No
        /// conditions, a failing check or an unknown function all give false.
        /// </summary>
        private bool satisfyConditions(XElement postProcessingElement)
        {
            bool retValue = false; 
            if(this.PC != null && postProcessingElement != null)
            {
                var conditionElements = postProcessingElement.Elements("Conditions")?.Elements("Condition");
                foreach(var ele in conditionElements)
                {
                    string functionString = ele.Attribute("function")?.Value;

                    if (functionString == "optioncount")
                    {
                        if (checkOptionCount(ele.Attribute("param")?.Value, ele.Attribute("operator")?.Value, ele.Attribute("value")?.Value))
                        {
                            retValue = true;
                            continue;
                        }
                    }
                    else if (functionString == "exist")
                    {
                        if (checkFeatureExist(ele.Attribute("param")?.Value, ele.Attribute("value")?.Value))
                        {
                            retValue = true;
                            continue;
                        }
                    }
                    // Reached when a known check fails or the function is unrecognised. Any
                    // earlier passes are overwritten and evaluation stops.
                    retValue = false;
                    break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// True only when the feature exists, the named option exists, and that option is currently
        /// unconstrained. Empty names give false.
        /// </summary>
        private bool checkFeatureExist(string featureName, string optionName)
        {
            bool retValue = false; 
            if(this.PC != null)
            {
                if(!string.IsNullOrEmpty(featureName) && !string.IsNullOrEmpty(optionName))
                {
                    var feature = this.PC.GetFeatureByKeyName(featureName) as PrintSchemaCapabilitiesFeature;
                    if(feature != null)
                    {
                        var opt = feature.GetOption(optionName);
                        if (opt != null)
                        {
                            if (opt.Constrained == PrintSchemaConstrainedSetting.None)
                            {
                                retValue = true;
                            }
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Compares the number of unconstrained options of feature param with the integer
        /// matchedValue using eq, gt, ge, lt, le or ne. Empty input, a value that is not an
        /// integer, or an unknown operator gives false.
        /// </summary>
        private bool checkOptionCount(string param, string opString, string matchedValue)
        {
            bool retValue = false;
            int matchCount = 0;
            if (this.PC != null)
            {
                if (!string.IsNullOrEmpty(param) && !string.IsNullOrEmpty(opString) && !string.IsNullOrEmpty(matchedValue) && 
                    int.TryParse(matchedValue, out matchCount))
                {
                    var feature = this.PC.GetFeatureByKeyName(param) as PrintSchemaCapabilitiesFeature;
                    if(feature != null)
                    {
                        // Only options whose Constrained is None count. For example, with 3 such
                        // options, ge with 2 is true and lt with 3 is false.
                        int optionCount = (feature.GetOptions() as PrintSchemaOptionsCollection)
                            .Where<IPrintSchemaOption>(x => x.Constrained == PrintSchemaConstrainedSetting.None).Count();
                        if(opString == "eq")
                        {
                            retValue = (optionCount == matchCount);
                        }
                        else if(opString == "gt")
                        {
                            retValue = (optionCount > matchCount);
                        }
                        else if(opString == "ge")
                        {
                            retValue = (optionCount >= matchCount);
                        }
                        else if(opString == "lt")
                        {
                            retValue = (optionCount < matchCount);
                        }
                        else if(opString == "le")
                        {
                            retValue = (optionCount <= matchCount);
                        }
                        else if(opString == "ne")
                        {
                            retValue = (optionCount != matchCount);
                        }
                    }
                }
            }
            return retValue;
        }

        private void removeUserForms()
        {
            var pageMediaSizeFeature = this.PC?.GetFeatureByKeyName(FT_PageMediaSize) as PrintSchemaCapabilitiesFeature;
            if (pageMediaSizeFeature != null)
            {
                // The matching names are copied into a list first, so removal happens after the
                // query has finished enumerating the options.
                foreach (var optionName in 
                    (from x in (IEnumerable<IPrintSchemaOption>)(pageMediaSizeFeature.GetOptions() as PrintSchemaOptionsCollection)
                     where (x.Name.StartsWith(OPT_StartWith_UserForm)) 
                     select x.Name).ToList<string>())
                {
                    pageMediaSizeFeature.RemoveOption(optionName, null);
                }
            }
        }

        private void removePageImageableSize()
        {
            // The name is given with the psk prefix, unlike the bare names used for the feature
            // and parameter removals in this class.
            this.PC?.RemoveProperty("psk:PageImageableSize");
        }

        private void removePCSizeWithDuplicatedFeatures()
        {
            this.PC?.RemoveParameterDef("PageDevmodeSnapshot");
            this.PC?.RemoveFeature(FT_JobLocale);
            this.PC?.RemoveFeature("JobStringsCluster0");
            this.PC?.RemoveFeature("JobStringsCluster1");
            this.PC?.RemoveFeature("JobStringsCluster2");
        }

        /// <summary>
        /// Gives the page size feature a default when it has none, then adds the ticket's selected
        /// UserForm option as an unconstrained capability option.
        /// </summary>
        private void handlePageMediaSize()
        {
            var pageMediaSizeFeature = this.PC?.GetFeatureByKeyName(FT_PageMediaSize) as PrintSchemaCapabilitiesFeature;
            if (pageMediaSizeFeature != null)
            {
                if(pageMediaSizeFeature.DefaultOption == null)
                {
                    var jobLocaleFeature = this.PT.GetFeatureWithoutPrefix(FT_JobLocale) as PrintSchemaTicketFeature;
                    string defName = null;
                    if(jobLocaleFeature != null)
                    {
                        // The three listed locales default to NorthAmericaLetter. Any other
                        // locale, or a ticket without JobLocale, defaults to ISOA4.
                        if(jobLocaleFeature.SelectedOption?.Name == "English_United_States" || jobLocaleFeature.SelectedOption?.Name == "English_Canadian" ||
                            jobLocaleFeature.SelectedOption?.Name == "French_Canadian")
                        {
                            defName = OPT_PageMediaSize_Letter;
                        }
                        else
                        {
                            defName = OPT_PageMediaSize_A4;
                        }
                    }
                    else
                    {
                        defName = OPT_PageMediaSize_A4;
                    }

                    // The default is set by name, together with the option object found under that
                    // name in the same feature.
                    pageMediaSizeFeature.SetDefaultOption(defName, pageMediaSizeFeature.GetOptionWithoutPrefix(defName));
                }

                var pageMediaSizeFeatureTicket = this.PT.GetFeatureWithoutPrefix(FT_PageMediaSize) as PrintSchemaTicketFeature;
                if (pageMediaSizeFeatureTicket != null)
                {
                    if (pageMediaSizeFeatureTicket.SelectedOption != null)
                    {
                        string selectedOptionName = pageMediaSizeFeatureTicket.SelectedOption?.Name;
                        // Only option names starting with UserForm are copied; standard sizes
                        // selected in the ticket are left alone.
                        if (!string.IsNullOrEmpty(selectedOptionName) && selectedOptionName.StartsWith(OPT_StartWith_UserForm))
                        {
                            pageMediaSizeFeature.AddOption(selectedOptionName, pageMediaSizeFeatureTicket.SelectedOption,
                                PrintSchemaConstrainedSetting.None);
                        }
                    }
                }
            }
        }
    }
}
