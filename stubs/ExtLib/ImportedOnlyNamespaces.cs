// Stands in for outside namespaces that Ext/Lib files import but use no type from
// (Elrotor.OneDriver.Lib.*, IXVEVO.UCDE.JobPackaging.Naming, SEC.Utility). Each holds one empty marker so the using compiles.
namespace Elrotor.OneDriver.Lib.EnvInfo { internal static class NamespaceMarker { } }
namespace Elrotor.OneDriver.Lib.Telemetry { internal static class NamespaceMarker { } }
namespace Elrotor.OneDriver.Lib.Telemetry.Events { internal static class NamespaceMarker { } }
namespace Elrotor.OneDriver.Lib.Telemetry.VDIServices { internal static class NamespaceMarker { } }
namespace Elrotor.OneDriver.Lib.Utilities { internal static class NamespaceMarker { } }
namespace IXVEVO.UCDE.JobPackaging.Naming { internal static class NamespaceMarker { } }
namespace SEC.Utility { internal static class NamespaceMarker { } }
