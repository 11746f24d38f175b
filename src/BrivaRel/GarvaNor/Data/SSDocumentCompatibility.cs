using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor.Data
{
    /// <summary>
    /// A list of document features: those the add-in supports, those a workbook uses, or those a
    /// workbook uses that the add-in does not support (DocumentCompatibilityUtilities).
    /// </summary>
    [Serializable]
    public class SSDocumentCompatibility
    {
        public SSDocumentCompatibility()
        {
            SSDocumentCompatibilityFeatures = new List<SSDocumentCompatibilityFeature>();
        }

        public List<SSDocumentCompatibilityFeature> SSDocumentCompatibilityFeatures { get; set; }
    }

    /// <summary>
    /// One document feature, identified by its ID and name.
    /// </summary>
    [Serializable]
    public class SSDocumentCompatibilityFeature
    {
        public SSDocumentCompatibilityFeature()
        {
            FeatureName = "";
        }

        public int FeatureID { get; set; }
        public string FeatureName { get; set; }
    }
}
