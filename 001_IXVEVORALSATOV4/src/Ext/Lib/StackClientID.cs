/*
 * Holds one client id for each stack; ReferenceConfig picks which to return.
 */
namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    public sealed class StackClientID
    {
        public string Pie { get; set; }
        public string Stage { get; set; }
        public string Prod { get; set; }
    }
}
