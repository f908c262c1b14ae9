namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    using IXVEVO.Jarvis.DataCollection.Configuration;
    using IXVEVO.Jarvis.DataCollection.platforms.net.Data_Collection_Service;
    using IXVEVO.Jarvis.DevSettings;
    using System.Collections.Generic;

    public class ReferenceConfig : IReferenceConfig
    {
        /// <summary>
        /// Returned for Devstack instead of a real client id.
        /// </summary>
        private const string _PlaceHolder = "client-id-placeholder";

        /// <summary>
        /// The client id from the Telemetry team needed for sharing data to the Data Valve service.
        /// </summary>
        public StackClientID DataValveClientID { get; set; } = new StackClientID();

        /// <summary>
        /// The client id from the Telemetry team needed for sharing data to the Data Ingress service.
        /// </summary>
        public StackClientID DataIngressClientID { get; set; } = new StackClientID();

        /// <summary>
        /// Gets the data ingress client id from the reference list for the stack passed.
        /// </summary>
        /// <param name="stack">The enum value for PIE, STAGE or PROD</param>
        /// <returns>the clientID specific to each stack.</returns>
        public string DataIngressClientIdForStack(Stack stack)
        {
            // PIE, Integration and ITG share the PIE id; any stack not listed, including Prod,
            // gets the Prod id.
            switch (stack)
            {
                case Stack.Devstack:
                    return _PlaceHolder;
                case Stack.PIE:
                case Stack.Integration:
                case Stack.ITG:
                    return DataIngressClientID.Pie;
                case Stack.Stage:
                    return DataIngressClientID.Stage;
                default:
                    return DataIngressClientID.Prod;
            }
        }

        /// <summary>
        /// Gets the data valve client id from the refernce list for the stack passed.
        /// </summary>
        /// <param name="stack">The enum value for PIE, STAGE or PROD</param>
        /// <returns>the clientID specific to each stack.</returns>
        public string DataValveControllerClientIdForStack(Stack stack)
        {
            // Uses the same stack mapping as the ingress lookup, but with the Data Valve ids.
            switch (stack)
            {
                case Stack.Devstack:
                    return _PlaceHolder;
                case Stack.PIE:
                case Stack.Integration:
                case Stack.ITG:
                    return DataValveClientID.Pie;
                case Stack.Stage:
                    return DataValveClientID.Stage;
                default:
                    return DataValveClientID.Prod;
            }
        }

        public string LookupHpidClientId(stackTypes stackSetting)
        {
            // This call has been deprecated and is here to satisfy the interface.
            return "";
        }

        public string LookupHpidClientSecret(stackTypes stackSetting)
        {
            // This call has been deprecated and is here to satisfy the interface.
            return "";
        }
    }
}
