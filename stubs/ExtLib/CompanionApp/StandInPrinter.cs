// Part of the companion-app stand-in (stands in for the companion UWP app behind the app-service connection,
// Windows only): one printer of the app's printer list.
namespace CompanionAppStandIn
{
    public class StandInPrinter
    {
        public string Name { get; set; }
        public string UUID { get; set; }
        /// <summary>Address on the local network; empty for a printer reached only through the cloud.</summary>
        public string IPAddress { get; set; } = string.Empty;
        /// <summary>Ready, Warning, Error or Offline.</summary>
        public string Status { get; set; } = "Ready";
        /// <summary>State reasons the printer reports (e.g. printOnTheGoEnabled, media-low-warning).</summary>
        public System.Collections.Generic.List<string> StateReasons { get; set; } = new System.Collections.Generic.List<string>();
        public string Location { get; set; } = string.Empty;
        public string Organization { get; set; } = string.Empty;
        /// <summary>SMB or Personal.</summary>
        public string AccountType { get; set; } = "Personal";
        /// <summary>The user's role on the printer: Owner or Tenant.</summary>
        public string Role { get; set; } = "Owner";
        public bool PrivatePickupSettable { get; set; }
        public bool PrivatePickup { get; set; }
        public bool OptimizeRequired { get; set; }
        /// <summary>Issued on the first token request for this printer.</summary>
        public string DeviceToken { get; set; }
    }
}
