/*
 * Finds the print-extension context of one printer queue and reads or writes settings in its
 * property bags. Each constructor subscribes to queue enumeration, then enables events under a
 * GUID chosen from the queue or driver name. The enumeration callback keeps the context whose
 * queue name matches and sets a manual-reset event. Every accessor first waits up to five seconds
 * on that event, then works on the stored context, logging errors and returning a default value
 * instead of throwing. Dispose unsubscribes the callback and releases the event.
 */
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.RALSATO.V4.Ext.Lib.Extension;
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using IXVEVO.RALSATO.V4.Ext.Lib.Interoper;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Interfaces;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Model;
using IXVEVO.RALSATO.V4.PTPCConverterLib.Util;
using Microsoft.Samples.Printing.PrinterExtension;
using Microsoft.Samples.Printing.PrinterExtension.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Collections;
using System.Security.Principal;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public class PrinterExtensionInteroper : IDisposable
    {
        #region - Private member Variables

        private PrinterExtensionManager manager;
        /// <summary>
        /// Set by OnPrinterEnumEvent to the context whose queue name equals queueName; it is null
        /// until then, and stays null if no enumerated queue matched.
        /// </summary>
        private PrinterExtensionContext printerExtensionContext;

        private string queueName;

        /// <summary>
        /// Manual-reset, so once the enumeration callback sets it, every later wait returns at
        /// once.
        /// </summary>
        private readonly EventWaitHandle _readyToEnumEventWaitHandle;

        /// <summary>
        /// Passed unchanged to UCDEService by CreateUCDEService; may be null.
        /// </summary>
        private XElement _IntermediatePT;


        private Logger _Log = Logger.GetGeneralLogger();

        #endregion

        #region - Constructor
        /// <summary>
        /// A queue name that contains the fixed product text selects the GUID table in
        /// EnableEnumRALSATOEvent, keyed by that queue name; any other name enables the single
        /// fixed GUID.
        /// </summary>
        public PrinterExtensionInteroper(string printerQueueName, XElement intermediatePT = null)
        {
            this.queueName = printerQueueName;
            _readyToEnumEventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

            manager = new PrinterExtensionManager();
            // The handler is attached before events are enabled at the end of the constructor, so
            // a callback raised right away is not missed.
            manager.OnPrinterQueuesEnumerated += new EventHandler<PrinterQueuesEnumeratedEventArgs>(OnPrinterEnumEvent);

            _IntermediatePT = intermediatePT;

            if (printerQueueName.Contains("Quavilor Smart Universal"))
            {
                EnableEnumRALSATOEvent(queueName);
            }
            else
            {
                // IXVEVO Printer
                EnableEnumEvent();
            }
        }


        /// <summary>
        /// printerQueueName via UCDE UPB UserProperties
        /// driverName via UCDE UPB DriverProperties 
        /// isRQueue via UCDE UPB QueueProperties
        /// </summary>
        /// <param name="printerQueueName"></param>
        /// <param name="driverName"></param>
        /// <param name="isRQueue"></param>
        public PrinterExtensionInteroper(string printerQueueName, string driverName, bool isRQueue, XElement intermediatePT = null)
        {
            this.queueName = printerQueueName;
            _readyToEnumEventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

            manager = new PrinterExtensionManager();
            manager.OnPrinterQueuesEnumerated += new EventHandler<PrinterQueuesEnumeratedEventArgs>(OnPrinterEnumEvent);

            _IntermediatePT = intermediatePT;

            // Unlike the other constructor, the choice depends on isRQueue: a queue that is not an
            // R queue uses the GUID table keyed by driverName, and an R queue enables the single
            // fixed GUID.
            if (!isRQueue)
            {
                EnableEnumRALSATOEvent(driverName);
            }
            else
            {
                // IXVEVO Printer
                EnableEnumEvent();
            }
        }
        #endregion

        #region - public method

        /// <summary>
        /// Returns null when the wait times out or no queue matched; otherwise it builds a
        /// UCDEService, by default over the context's user and driver property bags.
        /// </summary>
        public IUCDEService CreateUCDEService(IPropertyBagInteroper propertyBagInteroper = null)
        {
            IUCDEService ucdeService = null;

            // The null check is needed because the event is set even when enumeration found no
            // matching queue.
            if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle) && printerExtensionContext != null)
            {
                propertyBagInteroper = propertyBagInteroper ?? new PropertyBagInteroper(printerExtensionContext.RealContext.UserProperties, printerExtensionContext.RealContext.DriverProperties, null);

                ucdeService = new UCDEService(queueName, _IntermediatePT, null, propertyBagInteroper);
            }
            else
            {
                _Log.E("[PrinterExtensionInteroper] CreateUCDEService -  failed to get context");
            }
            return ucdeService;
        }

        /// <summary>
        /// Set to UserProperties key-value pair.
        /// key : AskDestConfirmAlways       value : checkbox result (IsAlwaysPrintingChecked)
        /// key : ShowPrintingTo             value : false
        /// </summary>
        /// <param name="isAlwaysPrinting">isAlwaysPrinting</param>
        public void SetUPBConfirm(bool isAlwaysPrinting)
        {
            try
            {
                if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle))
                {
                    string propName = "AskDestConfirmAlways";
                    // bool.ToString gives True or False, the form GetNewEnvDestAutosetFromUPB
                    // parses back.
                    string propValue = isAlwaysPrinting.ToString();

                    // If no queue matched, the context is null and this call throws; the catch
                    // below logs it and nothing is written.
                    printerExtensionContext.UserProperties.SetString(propName, propValue);
                    // ShowPrintingTo is written as False whatever isAlwaysPrinting is.
                    printerExtensionContext.UserProperties.SetString("ShowPrintingTo", "False");
                }
                else
                {
                    _Log.E("[PrinterExtensionInteroper] SetUPBConfirm -  failed to get context");
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] SetUPBConfirm error: {0}", e);
            }
        }

        /// <summary>
        /// Model : IXVEVO
        /// Get NewEnviDestAutoset from UPB.
        /// If fail or error, return false.
        /// </summary>
        /// <returns>bool</returns>
        public bool GetNewEnvDestAutosetFromUPB()
        {
            bool IsNewEnvDestAutoset = false;
            try
            {
                if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle))
                {
                    // bool.Parse accepts only True or False, in any letter case and ignoring
                    // surrounding white space; a missing key, a null or any other text ends in the
                    // catch, and the method returns false.
                    IsNewEnvDestAutoset = bool.Parse(printerExtensionContext.UserProperties.GetString("NewEnvDestAutoset"));
                }
                else
                {
                    _Log.E("[PrinterExtensionInteroper] GetJsonDevCapsFromUPB - failed to get context");
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] GetJsonDevCapsFromUPB error: {0}", e);
            }
            
            return IsNewEnvDestAutoset;
        }

        /// <summary>
        /// Model : IXVEVO
        /// Set NewEnvDestAutoset to UPB.
        /// Error : print logs
        /// </summary>
        public void SetNewEnvDestAutosetFromUPB(bool value)
        {
            try
            {
                if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle))
                {
                    // Stored as True or False so the getter above can parse it back.
                    printerExtensionContext.UserProperties.SetString("NewEnvDestAutoset", value.ToString());
                }
                else
                {
                    _Log.E("[PrinterExtensionInteroper] GetJsonDevCapsFromUPB - failed to get context");
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] GetJsonDevCapsFromUPB error: {0}", e);
            }
        }


        /// <summary>
        /// Quavilor CDM Only
        /// Get CrdInfo.
        /// </summary>
        /// <returns>string</returns> null if fail or error. Possibly, print spooler does not support getString method
        public string GetCrdInfoFromDPB()
        {
            String propValue = null;
            try
            {
                if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle))
                {
                    // The inner catch turns a failing GetString into null, so the method returns
                    // null both on a timeout and on a read error.
                    try
                    {
                        propValue = printerExtensionContext.DriverProperties.GetString("CrdInfo");
                    }
                    catch (Exception e)
                    {
                        _Log.E("[PrinterExtensionInteroper] GetCrdInfoFromDPB error: {0}", e);
                        propValue = null;
                    }
                }
                else
                {
                    _Log.E("[PrinterExtensionInteroper] GetCrdInfoFromDPB - failed to get context");
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] GetCrdInfoFromDPB error: {0}", e);
            }

            return propValue;
        }

		/// <summary>
        /// Checking HP_Print_Analytics flag from Qpb with the corresponding logged in user 
        /// Quavilor CDM Only
		/// </summary>
		/// <returns>bool</returns>
        public bool didUserOptIn()
        {
            // Returns true only when the consent list has an entry whose account equals the
            // current user, ignoring case, and whose value starts with True. The account is the
            // Windows identity with its backslash replaced by an underscore.
            bool optIn = false;
            string propValue = GetUserConsentFromQPB("UserConsent");
            string userAccount = WindowsIdentity.GetCurrent().Name.Replace("\\", "_");
            if (!string.IsNullOrEmpty(propValue))
            {
                string[] usersArray = propValue.Split(',');
                foreach (var user in usersArray)
                {
                    if (user.ToLower().Contains(userAccount.ToLower()))
                    {
                        string[] userAndValue = user.Split(':');
                        // Entries without exactly one colon are skipped.
                        if (userAndValue.Count() == 2)
                        {
                            if (userAndValue[0].Equals(userAccount, StringComparison.OrdinalIgnoreCase))
                            {
                                string onlyValue = userAndValue[1];
                                // The first entry with this exact account decides the result: an
                                // empty value, or one whose first underscore-separated part is not
                                // True, leaves false and stops the search.
                                if (string.IsNullOrEmpty(onlyValue)) { break; }
                                    
                                // Convert value string to List<string>
                                var valueParts = onlyValue.Split('_').ToList();

                                if (valueParts.Count > 0 && valueParts[0].Equals("True", StringComparison.OrdinalIgnoreCase)) 
                                {
                                    optIn = true;
                                }
                                break;
							}
                        }
                    }
                }
            }
            return optIn;
        }

		/// <summary>
		/// Returns the userConsent flag from the QPB if it exists. Returns null if property doesn't exist.
        /// Quavilor CDM Only
		/// </summary>
		/// <returns>String</returns>
		private String GetUserConsentFromQPB(string propertyName)
        {
            String propValue = null;
            try
            {
                if (WaitForEventReadyOrCancel(_readyToEnumEventWaitHandle))
                {
                    try
                    {
                        // Reads from the queue's own property bag, unlike the other accessors,
                        // which use the context's user or driver bags.
                        propValue = printerExtensionContext.Queue.GetProperties().GetString(propertyName);
                    }
                    catch (Exception e)
                    {
                        _Log.E("[PrinterExtensionInteroper] GetUserConsentFromQPB error: {0}", e);
                        propValue = null;
                    }
                }
                else
                {
                    _Log.E("[PrinterExtensionInteroper] GetUserConsentFromQPB - failed to get context");
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] GetUserConsentFromQPB error: {0}", e);
            }

            return propValue;
        }
		#endregion

		#region - public Interface
		public void Dispose()
        {
            manager.OnPrinterQueuesEnumerated -= OnPrinterEnumEvent;
            _readyToEnumEventWaitHandle.Dispose();
        }
        #endregion

        #region - private method
        /// <summary>
        /// Keeps the first enumerated context whose queue name equals queueName exactly, case
        /// included. The finally sets the event on every path, matched or not, so waiting accessors
        /// are released at once instead of after their five-second timeout.
        /// </summary>
        protected void OnPrinterEnumEvent(object sender, PrinterQueuesEnumeratedEventArgs eventArgs)
        {
            try
            {
                foreach (IPrinterExtensionContext ic in eventArgs)
                {
                    PrinterExtensionContext pec = ic as PrinterExtensionContext;

                    if (pec.Queue.Name == queueName)
                    {
                        _Log.I("[PrinterExtensionInteroper] OnPrinterEnumEvent - success to get context");

                        printerExtensionContext = pec;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] OnPrinterEnumEvent error: {0}", e);
            }
            finally
            {
                _readyToEnumEventWaitHandle.Set();
            }
        }

        #region - EnableEnumEvent
        /// <summary>
        /// Enables events under one fixed GUID, whatever the queue or driver name.
        /// </summary>
        private void EnableEnumEvent()
        {
            manager.EnableEvents(new Guid("{843381EB-3290-4FE6-A157-D40CFD70287A}")); // IPP/IPPes SPS
        }

        /// <summary>
        /// Normalizes the name and enables events only when it is a key of guidMap. An unknown name
        /// enables nothing, so no callback arrives and each accessor waits its full five seconds
        /// before giving up.
        /// </summary>
        private void EnableEnumRALSATOEvent(string printerQueueName)
        {
            //[case BX_USB] "printOption" : "Quavilor Smart Universal Printing (USB Group 1)",
            //[case BX_Network] "printOption" : "Quavilor Smart Universal Printing",
            //[case MFP_USB] "printOption": "Quavilor Smart Universal Printing (v2.24.48)",
            const string BX_MFP_Option = "Quavilor Smart Universal Printing (v";

            // Keys are compared exactly, case included, after the normalizing below.
            var guidMap = new Dictionary<string, string>
            {
                { "Quavilor Smart Universal Printing", "4D853BAF-CBF1-4016-8F2A-6F7C697C2907"},
                { "Quavilor Smart Universal Printing (pclxm)", "AD93B587-FDC7-4EC3-A47B-86362322EA86"},
                { "Quavilor Smart Universal Printing (Direct IP Printing, pclxm)", "1A8F00E2-DFC9-4E31-9E0F-1BF2FD4A7183"},
                { "Quavilor Smart Universal Printing (W_64 pclxm)", "87551939-DA9E-4B69-A2FF-C7F319326CA1"},
                { "Quavilor Smart Universal Printing (W_32 pclxm)", "E2F3553F-F7CE-4486-94D6-F15D6C4C7368"},
                { "Quavilor Smart Universal Printing (Direct IP Printing, pclxm W_32)", "019D14C5-CC2A-4610-9B8C-CD164E56DDAA"},
                { "Quavilor Smart Universal Printing (USB Group 1)", "05A764D9-3293-4247-8063-870D8EA66B0C"},
                { BX_MFP_Option, "4548BB24-BC0F-4360-B7C7-C0C971A09896"},
             };

            // debug mode
            printerQueueName = printerQueueName.Replace("(Debug)", "");

            // MFP Mono BX
            if (printerQueueName.Contains(BX_MFP_Option))
            {
                // Any name that contains the versioned prefix, whatever version follows, is
                // replaced by the prefix itself, which is a key of guidMap.
                printerQueueName = BX_MFP_Option;
            }

            // Trim is needed because removing (Debug) leaves the space before it, so a debug name
            // finds the same key as the plain name.
            printerQueueName = printerQueueName.Trim();

            // BX, MFP, Windows Migration
            if (guidMap.ContainsKey(printerQueueName))
            {
                manager.EnableEvents(new Guid(guidMap[printerQueueName]));
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the handle is set within 5000 ms: WaitAny gives index 0 for a set
        /// handle and WaitTimeout otherwise. If WaitAny throws, waitResult keeps its starting 0 and
        /// the method still returns true.
        /// </summary>
        private bool WaitForEventReadyOrCancel(EventWaitHandle waitHandle)
        {
            int waitResult = 0;
            try
            {
                EventWaitHandle[] handles = { waitHandle };
                waitResult = EventWaitHandle.WaitAny(handles, 5000);// Default Timeout 5sec
            }
            catch (Exception e)
            {
                _Log.E("[PrinterExtensionInteroper] WaitForEventReadyOrCancel error: {0}", e);
            }
            return (waitResult == 0); // expected result 0
        }

        #endregion
    }
}
