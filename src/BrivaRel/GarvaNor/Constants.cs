/*
 * Shared constants: the field separator, messages shown to the user, pricing, sales and help
 * links, and the text pieces of the plan upgrade prompts.
 */
namespace BrivaRel.GarvaNor
{
    public static class Constants
    {
        /// <summary>
        /// Separates the parts of a selected filter value (char 34, the double quote), as Export splits them.
        /// </summary>
        public const char Separator_Char = (char)34;

        #region Messages
        public const string OperationFailedContactSupportText = "The operation failed. Please try again, and contact support if the problem persists.";
        /// <summary>
        /// Shown when a connection to SQL Server times out; OperationFailedContactSupportText is
        /// the general failure text.
        /// </summary>
        public const string SS_Error_SQLConnectionTimeOut = "The connection to the SQL Server timed out. Please check the connection and try again.";
        #endregion

        #region Plans and purchasing
        public const string ProductPricingAndPurchasingURL = "http://www.vendor.example/Pricing";
        public const string ProductSalesURL = "https://www.product-home.example/contact";
        // The help page on drop-down lists from a database lookup; the add-in version is appended.
        public const string BRIVAREL_HELP_FILE_DROPDOWN_BASED_ON_DB_LOOKUP = "https://www.addin.example/features/?version=";

        /// <summary>
        /// The prompt texts are fragments. Most of them start or end with a space, so a feature or
        /// plan name can be joined directly between them.
        /// </summary>
        public const string cNOEXCEPTION = "The feature that you are trying to use is not available with your current plan:";
        public const string cUPGRADETOMESSAGE = "Do you want to upgrade to use ";
        public const string cTOUSEFEATUREMESSAGE = " with the plan ";
        public const string cTOUSEDOCTESTFEATURESMESSAGE = " and the features that this document uses?";
        public const string cPLANDETAILSLABEL1 = "What is included in ";
        /// <summary>
        /// This text ends with a space and cUNSUPPORTEDFEATURESEXCEPTION2 starts with one, so the
        /// two fit around a plan name: "...You must upgrade to Pro in order to use this document."
        /// </summary>
        public const string cUNSUPPORTEDFEATURESEXCEPTION1 = "This document cannot be opened by your current plan. You must upgrade to ";
        public const string cUNSUPPORTEDFEATURESEXCEPTION2 = " in order to use this document.";
        public const string cOPENAREVIEWEXCEPTION = "The operation could not be completed. See add-in logs for details.";
        #endregion
    }
}
