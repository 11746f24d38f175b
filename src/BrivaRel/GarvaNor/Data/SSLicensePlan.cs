using System.Collections.Generic;

namespace BrivaRel.GarvaNor.Data
{
    /// <summary>
    /// A license plan and the features listed for it.
    /// </summary>
    public class SSLicensePlan
    {
        public SSLicensePlan(PlanNames name)
        {
            Name = name;
            Features = new List<SSLicensePlanFeature>();
        }

        public PlanNames Name { get; set; }
        public List<SSLicensePlanFeature> Features { get; set; }
    }

    /// <summary>
    /// A feature of a license plan with the text shown to the user.
    /// </summary>
    public class SSLicensePlanFeature
    {
        public SSLicensePlanFeature(FeatureNames featureName, string featureDescription, FeatureCategories featureCategory)
        {
            FeatureName = featureName;
            FeatureDescription = featureDescription;
            FeatureCategory = featureCategory;
        }

        public FeatureNames FeatureName { get; set; }
        public string FeatureDescription { get; set; }
        public FeatureCategories FeatureCategory { get; set; }
    }
}
