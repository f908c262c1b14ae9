// Stands in for Microsoft.Samples.Printing.PrinterExtension.Types (the printer-extension sample adapters over the
// Windows print spooler's COM API, Windows only): the context, queue and property-bag interfaces.
namespace Microsoft.Samples.Printing.PrinterExtension.Types
{
    public interface IPrinterPropertyBag
    {
        string GetString(string name);
        void SetString(string name, string value);
    }

    public interface IPrinterQueue
    {
        string Name { get; }
        IPrinterPropertyBag GetProperties();
    }

    public interface IPrinterExtensionContext
    {
        IPrinterQueue Queue { get; }
        IPrinterPropertyBag UserProperties { get; }
        IPrinterPropertyBag DriverProperties { get; }
    }
}
