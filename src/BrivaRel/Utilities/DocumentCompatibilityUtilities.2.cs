/*
 * Works out which document features a workbook's saved settings use and which of them this add-in
 * cannot handle. The constructor builds one fixed list of supported features, keyed by numeric ID
 * with a display name. GetCompatibilityFeaturesInUse scans persisted settings and returns entries
 * taken from that list, and ChekcForUnsupportedFeaturesInDocument compares any feature list
 * against it by ID. IsV2 tells whether a list holds any feature numbered 1 to 7. That supported
 * list is the only state, set up per instance and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using Office = Microsoft.Office.Core;


namespace BrivaRel.Utilities
{
    public class DocumentCompatibilityUtilities
    {
        /// <summary>
        /// The features this add-in supports, by ID: 1, 2, 3, 5, 6, 7, 9, 10 and 11. IDs 4 and 8
        /// are absent, so a document listing either is reported as unsupported.
        /// </summary>
        private SSDocumentCompatibility _addInSupportedFeatures { get; set; }

        public string Static3DESEncryptedCompatibilityDocument
        {
            get { return "TjMDAAAAVFZiMEwvR0NnQkJmZFRveGlubUVHcHd5dFVHMDFEODRkUVB2cFZ6cW9UNitNUUEyMzVzRW1ud0E5dlZIWGlSQk5MNmhmK2tSRzY3TXpYS2Q0cC9nZz09AwAAAFRWYjBMLzlIZXFYRE9nU1ZkWlZPTWVhdlNubGFQdUZ1R292c2plWVZHTnBEQit1dFpCR1JQek5WUU5wVDI3bXNZMTU0MnF4eWJHRGFKSkp3VGtXZmpXbU9IMkY0UHgzTUc5T2RBNW9IS25YOTZITWI3U2N5cmRSeE53YWZEWXpqQ25DeVJ6bHpaUmtoRjJSSG5zcHE0T3pyNittRlJ1eVlDdVFxZW0vdkxqemo5ckE9PQ=="; }
        }

        /// <summary>
        /// Each name below must match, character for character, the name
        /// GetCompatibilityFeaturesInUse searches for with the same ID, or that method throws.
        /// </summary>
        public DocumentCompatibilityUtilities()
        {
            _addInSupportedFeatures = new SSDocumentCompatibility();

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 1,
                FeatureName = "Use Lookup columns in SQL Spreads Data Selector queries"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 2,
                FeatureName = "Use Lookup columns in SQL Spreads Formulsa and Worksheet Functions"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 3,
                FeatureName = "Use Database queries in SQL Spreads Data Selector queries"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 5,
                FeatureName = "Use Default Values for new rows defined in SQL Spreads Designer"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 6,
                FeatureName = "Use Conflict Detection during save"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 7,
                FeatureName = "Use Formula Columns in the Database"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 9,
                FeatureName = "Support for Azure Active Directory Integrated Authentication against Azure SQL Servers"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 10,
                FeatureName = "Support for Import Filter functionality"
            });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new SSDocumentCompatibilityFeature
            {
                FeatureID = 11,
                FeatureName = "Support for AES Encryption for password protected documents"
            });

        }

        /// <summary>
        /// It returns a list of features used in the document that are not supported by the add-in
        /// </summary>
        public SSDocumentCompatibility ChekcForUnsupportedFeaturesInDocument(SSDocumentCompatibility compatibilityFeaturesInUseInDoc)
        {
            // A fresh result, so an empty input list gives an empty result rather than null.
            SSDocumentCompatibility featuresNotSupported = new SSDocumentCompatibility();
            // Example: a document listing IDs 1, 4 and 11 yields only the entry with ID 4.
            // Duplicates in the input stay duplicated in the result, and the input entries
            // themselves are added, not copies.
            foreach (SSDocumentCompatibilityFeature itemToCheck in compatibilityFeaturesInUseInDoc.SSDocumentCompatibilityFeatures)
            {
                List<SSDocumentCompatibilityFeature> supportedFeatures = _addInSupportedFeatures.SSDocumentCompatibilityFeatures;
                List<int> supportedFeatureIds = supportedFeatures.Select(x => x.FeatureID).ToList();
                // Only the ID is compared; the feature name in the document is ignored here.
                if (!supportedFeatureIds.Contains(itemToCheck.FeatureID))
                {
                    featuresNotSupported.SSDocumentCompatibilityFeatures.Add(itemToCheck);
                }
            }

            return featuresNotSupported;
        }

        /// <summary>
        /// True when the list holds at least one feature with ID 1 to 7 whose name also matches
        /// exactly.
        /// </summary>
        public bool IsV2(SSDocumentCompatibility compatibilityFeaturesInUseInDoc)
        {
            // Both ID and name must match, so ID 1 with a changed name does not count. ID 4 is
            // tested here although the supported list never contains it.
            return compatibilityFeaturesInUseInDoc.SSDocumentCompatibilityFeatures.Any(x =>
            x.FeatureID == 1 && x.FeatureName == "Use Lookup columns in SQL Spreads Data Selector queries" ||
            x.FeatureID == 2 && x.FeatureName == "Use Lookup columns in SQL Spreads Formulsa and Worksheet Functions" ||
            x.FeatureID == 3 && x.FeatureName == "Use Database queries in SQL Spreads Data Selector queries" ||
            x.FeatureID == 4 && x.FeatureName == "Use Database queries in SQL Spreads Formulsa and Worksheet Functions" ||
            x.FeatureID == 5 && x.FeatureName == "Use Default Values for new rows defined in SQL Spreads Designer" ||
            x.FeatureID == 6 && x.FeatureName == "Use Conflict Detection during save" ||
            x.FeatureID == 7 && x.FeatureName == "Use Formula Columns in the Database");
        }

        /// <summary>
        /// It creates a list of features that are used in the document.
        /// </summary>
        /// <param name="objDocSettings"></param>
        public SSDocumentCompatibility GetCompatibilityFeaturesInUse(SSPersistedDocSettings objDocSettings)
        {
            // Checks run in ID order, so the result lists features as 1, 2, 3, 5, 6, 7, 9, 10, 11,
            // each at most once. Every entry is the same object held in the supported list. A null
            // in any text field read below throws at Length.
            SSDocumentCompatibility documentCompatibility = new SSDocumentCompatibility();

            // Feature 1 is detected when any designer setting has a column whose database type is
            // Lookup; both sides are cast to int before comparing.
            if (objDocSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Find(y => (int)y.DatabaseColumnInfo.ColumnType == (int)FieldDataTypeEnums.Lookup) != null) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 1 && x.FeatureName == "Use Lookup columns in SQL Spreads Data Selector queries");
                // Reached only if the constructor's list lacks an entry with this exact ID and
                // name.
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }                
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 2 is detected when any designer setting has at least one column lookup.
            if (objDocSettings.lstSSDesignerSettings.Count(x => x.lstColumnLookups.Count() > 0) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 2 && x.FeatureName == "Use Lookup columns in SQL Spreads Formulsa and Worksheet Functions");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 3 is detected when any designer column maps to non-empty SQL query text.
            if (objDocSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Find(y => y.MappedToSQLQuery.Length > 0) != null) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 3 && x.FeatureName == "Use Database queries in SQL Spreads Data Selector queries");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 5 is detected when any designer column has a non-empty user default value.
            if (objDocSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Find(y => y.UserDefinedDefaultValue.Length > 0) != null) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 5 && x.FeatureName == "Use Default Values for new rows defined in SQL Spreads Designer");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 6 needs all three on one designer setting: both the modified-by and
            // modified-date column names non-empty, and conflict detection switched on.
            if (objDocSettings.lstSSDesignerSettings.Count(x => x.ModifiedByColumnName.Length > 0 && x.ModifiedDateColumnName.Length > 0 && x.IsConflictDetectionEnabled == true) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 6 && x.FeatureName == "Use Conflict Detection during save");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            if (objDocSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Find(y => y.IsFormulaColumn == true) != null) > 0)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 7 && x.FeatureName == "Use Formula Columns in the Database");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 9 depends only on the connection's authentication type, not on any designer
            // setting; DatabaseConnection must be non-null.
            if (objDocSettings.DatabaseConnection.AuthenticationTypeIsAzureAD)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 9 && x.FeatureName == "Support for Azure Active Directory Integrated Authentication against Azure SQL Servers");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 10 follows the document's multi-select import filter flag.
            if (objDocSettings.EnableMultiSelectImportFilter)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 10 && x.FeatureName == "Support for Import Filter functionality");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Feature 11 follows the document's AES encryption flag.
            if (objDocSettings.UseAESEncryption)
            {
                SSDocumentCompatibilityFeature temp = _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Find(x => x.FeatureID == 11 && x.FeatureName == "Support for AES Encryption for password protected documents");
                if (temp == null) { throw new Exception("DocumentCompatibility utility is missing a value"); }
                documentCompatibility.SSDocumentCompatibilityFeatures.Add(temp);
            }

            // Can be passed to ChekcForUnsupportedFeaturesInDocument or IsV2; with this instance's
            // own list every entry found here counts as supported.
            return documentCompatibility;
        }
    }

}
