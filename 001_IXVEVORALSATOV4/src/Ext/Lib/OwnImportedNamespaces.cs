// Own namespaces that UCDEInteroper.cs imports but uses no type from (they belong to the driver's core
// library, which is not part of this tree). Each holds one empty marker so the using compiles.
namespace IXVEVO.RALSATO.V4.Lib { internal static class NamespaceMarker { } }
namespace IXVEVO.RALSATO.V4.Lib.JobStatusXml { internal static class NamespaceMarker { } }
namespace IXVEVO.RALSATO.V4.Lib.Pkg { internal static class NamespaceMarker { } }
namespace IXVEVO.RALSATO.V4.Lib.Resource { internal static class NamespaceMarker { } }
namespace IXVEVO.RALSATO.V4.Lib.Common { internal static class NamespaceMarker { } }
namespace IXVEVO.RALSATO.V4.Lib.DeviceCaps { internal static class NamespaceMarker { } }
