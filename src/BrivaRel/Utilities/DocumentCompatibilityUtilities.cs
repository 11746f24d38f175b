/*
 * Keeps a fixed list of the document compatibility features the add-in understands and checks a
 * document's declared features against that list by ID. The constructor fills the list once.
 * ChekcForUnsupportedFeaturesInDocument then returns a new compatibility object holding each
 * document feature whose ID is not in the list, so an empty result means nothing unsupported was
 * found. IsV2 does not use the list: it checks the document's features for the read-only column
 * feature by both its ID and its name. Static3DESEncryptedCompatibilityDocument only passes
 * through a value held by GenericUtilities.
 */
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace BrivaRel.Utilities
{
    public class DocumentCompatibilityUtilities
    {
        #region "Document Compatibility Utility Functions"

        public DocumentCompatibilityUtilities()
        {
            // The Add calls below assume the new object already exposes a non-null feature
            // collection.
            this._addInSupportedFeatures = new GarvaNor.Data.SSDocumentCompatibility() { };

            // Matching in ChekcForUnsupportedFeaturesInDocument compares FeatureID alone, so the
            // FeatureName given here is not used by either method in this class.
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_PRIMARY_KEY, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_PRIMARY_KEY_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_MODIFIED_DATE, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_MODIFIED_DATE_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_MODIFIED_BY, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_MODIFIED_BY_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_CREATION_DATE, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_CREATION_DATE_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_CREATED_BY, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_CREATED_BY_COLUMN });

            // To support a new feature, add one more entry here. A document feature whose ID is
            // absent from this list is reported as unsupported.
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_READONLY_COLUMN, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_READONLY_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_FORMULA_ON_SAVE_COLUMN, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_FORMULA_ON_SAVE_COLUMN });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_HIDDEN_COLUMN, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_HIDDEN_COLUMN });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_UDDEFAULT_COLUMN, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_UDDEFAULT_COLUMN });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_EXCEL_DATA_VALIDATION_UIDC_DISABLE_EXCEL_DATA_VALIDATION_LIST_SAVE_UPLOAD, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_EXCEL_DATA_VALIDATION_UIDC_DISABLE_EXCEL_DATA_VALIDATION_LIST_SAVE_UPLOAD });
            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_DESIGNER_SETTING_ENABLE_CONFLICTS, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_DESIGNER_SETTING_ENABLE_CONFLICTS });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_PRIMARY_KEY_IDENTITY_OFF, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_PRIMARY_KEY_IDENTITY_OFF });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_DESIGNER_SETTING_COLUMN_NULLABILITY, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_DESIGNER_SETTING_COLUMN_NULLABILITY });

            _addInSupportedFeatures.SSDocumentCompatibilityFeatures.Add(new GarvaNor.Data.SSDocumentCompatibilityFeature() { FeatureID = GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_DESIGNER_SETTING_COLUMN_MAPPED_TO, FeatureName = GarvaNor.SSDocumentFeaturesConstants._DCFTN_DESIGNER_SETTING_COLUMN_MAPPED_TO });
        }


        /// <summary>
        /// Gets BrivaRel.GarvaNor.Data.SSDocumentCompatibilityFeatures supported by the add-in
        /// </summary>
        private BrivaRel.GarvaNor.Data.SSDocumentCompatibility _addInSupportedFeatures
        {
            // Assigned only in the constructor; nothing else in this class writes to it.
            get;
            set;
        }

        /// <summary>
        /// Returns the shared static text from GenericUtilities on every read; no method in this
        /// class uses it.
        /// </summary>
        public string Static3DESEncryptedCompatibilityDocument { get { return GarvaNor.GenericUtilities._saveSettingsStaticEncryptionText; } }

        /// <summary>
        /// The argument and its feature collection must be non-null, because the foreach would
        /// otherwise throw and nothing here catches the exception.
        /// </summary>
        public BrivaRel.GarvaNor.Data.SSDocumentCompatibility ChekcForUnsupportedFeaturesInDocument(BrivaRel.GarvaNor.Data.SSDocumentCompatibility compatibilityFeaturesInUseInDoc)
        {
            // A new object is always returned, even when every feature is supported, so the result
            // is never null and an empty collection means no unsupported features.
            BrivaRel.GarvaNor.Data.SSDocumentCompatibility suncFeaturesInUse = new BrivaRel.GarvaNor.Data.SSDocumentCompatibility() { };

            //Loop trhough current document's features
            foreach (var currentInDocCompatibilityFeature in compatibilityFeaturesInUseInDoc.SSDocumentCompatibilityFeatures)
            {
                //Check and see if not supported
                if (!_addInSupportedFeatures.SSDocumentCompatibilityFeatures.Select(x => x.FeatureID).ToList().Contains(currentInDocCompatibilityFeature.FeatureID))
                {
                    //Add feature to be returned for error messages
                    suncFeaturesInUse.SSDocumentCompatibilityFeatures.Add(currentInDocCompatibilityFeature);
                }
            }

            // For example, if the document lists the primary key feature and one ID that is not in
            // the constructor's list, only the second is returned, as the same feature object the
            // document supplied. An unsupported ID listed twice in the document appears twice in
            // the result.
            return suncFeaturesInUse;
        }


        /// <summary>
        /// Returns true only if one feature matches both the read-only column ID and its name. A
        /// feature with that ID but a different name gives false, and an empty feature list gives
        /// false.
        /// </summary>
        public bool IsV2(GarvaNor.Data.SSDocumentCompatibility compatibilityFeaturesInUseInDoc)
        {
            return compatibilityFeaturesInUseInDoc.SSDocumentCompatibilityFeatures.Any(x => x.FeatureID == GarvaNor.SSDocumentFeaturesConstants._DCFTID_COL_READONLY_COLUMN && x.FeatureName == SSDocumentFeaturesConstants._DCFTN_READONLY_COLUMN);
        }
        #endregion
    }
}
