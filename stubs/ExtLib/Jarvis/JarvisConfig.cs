// Stands in for the IXVEVO.Jarvis.* data-collection library (not available here): the reference-config
// interface and the stack enums that ReferenceConfig implements and switches on.
namespace IXVEVO.Jarvis.DevSettings
{
    public enum Stack
    {
        Devstack,
        PIE,
        Integration,
        ITG,
        Stage,
        Prod
    }
}

namespace IXVEVO.Jarvis.DataCollection.platforms.net.Data_Collection_Service
{
    public enum stackTypes
    {
        pie,
        stage,
        prod
    }
}

namespace IXVEVO.Jarvis.DataCollection.Configuration
{
    using IXVEVO.Jarvis.DataCollection.platforms.net.Data_Collection_Service;
    using IXVEVO.Jarvis.DevSettings;

    public interface IReferenceConfig
    {
        string DataIngressClientIdForStack(Stack stack);
        string DataValveControllerClientIdForStack(Stack stack);
        string LookupHpidClientId(stackTypes stackSetting);
        string LookupHpidClientSecret(stackTypes stackSetting);
    }
}
