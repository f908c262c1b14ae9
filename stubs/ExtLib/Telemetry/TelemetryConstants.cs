// Stands in for Hp.CdmTelemetry.TelemetryConstants (the outside CDM telemetry library, not available here):
// event categories and the property ids TelemetryInteroper sets.
namespace Hp.CdmTelemetry
{
    public static class TelemetryConstants
    {
        public enum EventCategory
        {
            JOB,
            REMOTE_JOB_EVENT,
            SOFTWARE
        }

        public enum EventProperty
        {
            SchemaVersion, UDID, DriverName, DriverVersion, OriginatorDetail,
            FeatureIndex, FeatureName, FeatureValueType, FeatureValue, ProductFeature,
            UserConfirmation, DestinationDelieveryType, DeliveryStatus,
            DeviceErrorIndex, DeviceErrorCode, DeviceErrorType, DeviceErrors,
            DestinationType, OSLanguage, CdmPrinterId, JobPrinterId, DocDestinationType, DocDevice,
            SchemaUrl, SchemaCategory, SystemUUID, ModelName, OriginName, AppDeployedID, AppDeployedUUID,
            EventId, OriginSequenceNumber, EventTime
        }
    }
}
