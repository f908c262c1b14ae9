// Stand-in for enums of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting (not available).
namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting
{
    /// <summary>How MergeFrom treats what both documents hold (spelling as the callers use it).</summary>
    public enum TickeReplaceMode
    {
        /// <summary>Adds missing features, parameters and properties, and missing options of shared features.</summary>
        AddNotExistionOption,
        /// <summary>Adds missing top-level features, parameters and properties; nothing existing is replaced.</summary>
        NonReplace
    }

    /// <summary>Result of a ticket or capabilities operation.</summary>
    public enum TicketOperationResult
    {
        Success,
        Failed
    }

    /// <summary>psf:SelectionType of a capabilities feature.</summary>
    public enum PrintSchemaSelectionType
    {
        PickOne,
        PickMany
    }
}
