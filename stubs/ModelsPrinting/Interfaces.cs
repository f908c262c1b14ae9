// Stand-in for the interfaces of the outside print-schema object model IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces
// (not available): only the members the converter calls.
using System.IO;
using IXVEVO.OneDriver.V4.IPC;

namespace IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.Interfaces
{
    /// <summary>A print schema document that can be read back as UTF-8 XML.</summary>
    public interface IPrintSchemaElement
    {
        Stream GetReadStream();
    }

    /// <summary>A ticket feature: its selected option, selectable by name.</summary>
    public interface IPrintSchemaFeature
    {
        IPrintSchemaOption SelectedOption { get; }
        HP_IPC_RESULT SetOption(string name);
    }

    /// <summary>An option of a ticket or capabilities feature.</summary>
    public interface IPrintSchemaOption
    {
        string Name { get; }
        string NamespaceUri { get; }
        PrintSchemaConstrainedSetting Constrained { get; }
        void AddProperty(string key, PrintSchemaProperty property);
    }

    /// <summary>A psf:Property (or scored property) with its value.</summary>
    public interface IPrintSchemaProperty
    {
        string Name { get; }
        string GetValue();
    }

    /// <summary>A psf:ParameterInit or psf:ParameterDef.</summary>
    public interface IPrintSchemaParameter
    {
    }

    /// <summary>The constrained attribute of a capabilities option.</summary>
    public enum PrintSchemaConstrainedSetting
    {
        None,
        PrintTicket,
        Admin,
        Device
    }
}
