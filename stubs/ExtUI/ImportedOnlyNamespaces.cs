// Stands in for the outside namespace ELROTOR.OneDriver.ClientInterfaceExtLib, which GeneralConfirmationView and
// HelpCotentDialog import but use no type from. It holds one empty marker so the using compiles.
namespace ELROTOR.OneDriver.ClientInterfaceExtLib { internal static class NamespaceMarker { } }
