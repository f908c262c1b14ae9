// Stands in for IXVEVO.UCDE.JobPackaging.DeliveryJsonProperties (the job-packaging library, not available here):
// the JSON content of a received job's .hpjpkg file.
namespace IXVEVO.UCDE.JobPackaging
{
    public class DeliveryJsonProperties
    {
        /// <summary>Folder holding the job's print data and ticket.</summary>
        public string SourcePath { get; set; }

        /// <summary>File name of the print ticket inside SourcePath.</summary>
        public string DefaultPrintTicketFile { get; set; }
    }
}
