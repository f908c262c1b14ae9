/*
 * Adjusts a print ticket's paper-destination feature from product data. The constructor reads the
 * product element's outDirection and CIDv3PaperSource attributes into ProductInfo.
 * InitializeMappingTable must then supply the feature map, because HandlingInStdPT does nothing
 * while it is null. When the ticket selects a destination other than None and the paper source is
 * R, the handler takes the face-up or face-down entry from the ticket class's lookup table. It
 * splits that entry on '/' and adds the tokens as sub-options of the destination feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.RALSATO.V4
{
    using System.Dynamic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using IXVEVO.OneDriver.V4.IPC;

    public class PCHandler
    {
        #region item names
        /* feature name */
        private const string FT_JobOutputPaperDestination = "JobOutputPaperDestination";
        private const string FT_JobOutputPaperSize = "JobOutputPaperSize";

        /* ns0000 unique options */
        private const string OPT_None = "None";
        private const string OPT_Regular = "Regular";
        #endregion

        private IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket PT;
        Dictionary<string, KeyValuePair<string, List<string>>> _ptCapOptionMapTable;

        private ProductInfo _productInfo = new ProductInfo();

        public ProductInfo ProductInfo
        {
            get
            {
                return _productInfo;
            }
        }

        public PCHandler(IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket pt, XElement productCaps)
        {
            PT = pt;
            // Product info is read once here, so the paper source and direction used by every
            // later handling call are fixed at construction.
            setProductInfo(productCaps);
        }

        public void InitializeMappingTable(Dictionary<string, KeyValuePair<string, List<string>>> ptCapMapTable)
        {
            // The table is kept by reference; until this is called, HandlingInStdPT leaves the
            // ticket unchanged.
            _ptCapOptionMapTable = ptCapMapTable;
        }

        public void HandlingInStdPT()
        {
            // Without a mapping table the destination step is skipped entirely and the ticket is
            // left as it was.
            if (_ptCapOptionMapTable != null)
            {
                jobPaperDestinationHandling();
            }
        }

        internal void setProductInfo(XElement productInfoElement)
        {
            if (productInfoElement != null)
            {
                string outDirection = productInfoElement?.Attribute("outDirection")?.Value;
                string CIDPS = productInfoElement?.Attribute("CIDv3PaperSource")?.Value;

                if (!string.IsNullOrEmpty(outDirection)) _productInfo.outDirection = outDirection == "FACEUP" ? Output_Direction.FACEUP : Output_Direction.FACEDOWN;
                // Any non-empty value other than "R" gives B, which makes
                // jobPaperDestinationHandling return early. A missing or empty attribute keeps the
                // ProductInfo value unchanged.
                if (!string.IsNullOrEmpty(CIDPS)) _productInfo.CIDv3PaperSource = CIDPS == "R"? CIDv3PaperSource.R : CIDv3PaperSource.B; // default is B - Bypass
            }
        }

        #region feature handling
        private void jobPaperDestinationHandling()
        {
            IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature feature = PT.GetFeature(FT_JobOutputPaperDestination) as IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicketFeature;
            if (feature != null)
            {
                string pod = feature.SelectedOption.Name;
                // A None destination needs no sub-options, so the method returns before touching
                // the mapping table.
                if(pod == OPT_None)
                {
                    return;
                }

                // Once the option is not None, the table must hold an entry under the destination
                // feature name, or the indexer throws KeyNotFoundException before the paper-source
                // check.
                KeyValuePair<string, List<string>> ptFeatPair = _ptCapOptionMapTable[FT_JobOutputPaperDestination];

                if (_productInfo.CIDv3PaperSource == CIDv3PaperSource.B) { return; } // not handling

                string newTicket;
                string jobOutputPaperDestinationOption;
                // Direction chooses the lookup key: FACEUP uses the FaceUp entry, and any other
                // direction uses the FaceDown entry.
                if (_productInfo.outDirection == Output_Direction.FACEUP)
                {
                    jobOutputPaperDestinationOption = "FaceUp";
                    newTicket = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket.FROM_CT_TO_OPTIONS["ns0000:psf0000:FaceUp"];
                }
                else
                {
                    jobOutputPaperDestinationOption = "FaceDown";
                    newTicket = IXVEVO.OneDriver.V4.UCDE.ModelsPrinting.PrintSchemaTicket.FROM_CT_TO_OPTIONS["ns0000:psf0000:FaceDown"];
                }

                // The looked-up entry is a '/'-separated token list, and the tokens are handed to
                // the ticket in order under the destination feature.
                List<string> pt_ticketTokens = newTicket.Split(new char[] { '/' }).ToList();
                PT.AddSubOptionsByTicketToken(pt_ticketTokens, FT_JobOutputPaperDestination);
            }

        }
        #endregion
    }
}
