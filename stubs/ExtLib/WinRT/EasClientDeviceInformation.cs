// Stands in for Windows.Security.ExchangeActiveSyncProvisioning.EasClientDeviceInformation (WinRT, Windows only):
// this PC's maker, product name and SKU, read from the firmware (DMI) data when the OS exposes it, else empty.
namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    public sealed class EasClientDeviceInformation
    {
        public string SystemManufacturer { get; } = Read("sys_vendor");
        public string SystemProductName { get; } = Read("product_name");
        public string SystemSku { get; } = Read("product_sku");

        private static string Read(string name)
        {
            try
            {
                return global::System.IO.File.ReadAllText("/sys/class/dmi/id/" + name).Trim();
            }
            catch (global::System.Exception)
            {
                return string.Empty;
            }
        }
    }
}
