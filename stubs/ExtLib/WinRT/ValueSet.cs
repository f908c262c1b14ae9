// Stands in for Windows.Foundation.Collections.ValueSet (WinRT, Windows only): the message of an app-service call.
namespace Windows.Foundation.Collections
{
    public sealed class ValueSet : global::System.Collections.Generic.Dictionary<string, object>
    {
    }
}
