/*
 * Keeps an in-memory catalogue of license plans and their features, built in the constructor,
 * together with the plan the session is on. Checks of whether the current plan supports a feature
 * mostly use the BuiltInSettingsConstants lists, not the catalogue. Finding which plan lists a
 * feature, reading feature descriptions and scanning for unsupported features all walk the
 * catalogue, often through GetPlan. The scan gathers catalogue features for a plan and the plans
 * ranked above it. It then asks IsFeatureUsedInDocument whether the persisted document settings
 * use each one, and appends every hit to a list the caller supplies.
 */
using BrivaRel.GarvaNor;
using BrivaRel.GarvaNor.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrivaRel.License
{
    public class ActiveLicensePlan
    {
        public ActiveLicensePlan()
        {
            // Every instance starts on Basic and changes only through SetCurrentPlan.
            _currentPlanName = PlanNames.Basic;
            _BrivaRelPlans = new List<SSLicensePlan>();
            // Basic and Pro both list ColumnSizeLimited and Export, so searches that go Basic
            // first resolve those two features to Basic.
            var basicplan = new SSLicensePlan(PlanNames.Basic);
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Admin, "Advanced Admin", "Admin tool to upload missing spreadsheet users etc."));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.APIAccess, "API Code Generation", "Generate code to connect to Web API from your business users clients"));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Columns100, "100 Columns", "If your target table has more than 100 columns, classic plan cannot import all columns."));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.ColumnSizeLimited, "Limited Column Size", "Classic plan can import and export total of 8000 bytes per row only"));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.SQLServerAzureAD, "Azure AD Authentication", "User must have SQL Server Express version for azure active directory authentication to workATM"));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Export, "Spreadsheet to Database", "Classic plan can import to a database only once and users cannot export again"));
            basicplan.Features.Add(new SSLicensePlanFeature(FeatureNames.ImportFilters, "Import Filters", "Apply filters to restrict shared data to users with screens"));

            _BrivaRelPlans.Add(basicplan);

            var proplan = new SSLicensePlan(PlanNames.Pro);
            proplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Columns200, "200 Columns", "If your target table has more than 200 columns, pro cannot import all columns."));
            proplan.Features.Add(new SSLicensePlanFeature(FeatureNames.ColumnSizeLimited, "Limited Column Size", "Pro plan can import and export total of 8000 bytes per row only"));
            proplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Export, "Spreadsheet to Database", "Premium can import and export"));
            proplan.Features.Add(new SSLicensePlanFeature(FeatureNames.Columns300, "300 Columns", "If your target table has more than 300 columns, pro cannot import all columns."));
            _BrivaRelPlans.Add(proplan);

            // Premium is registered with no features. Classic and Enterprise are not registered at
            // all, so GetPlan throws for them.
            var premiumplan = new SSLicensePlan(PlanNames.Premium);
            _BrivaRelPlans.Add(premiumplan);
        }



        public PlanNames CurrentPlanName
            => _currentPlanName;

        public bool IsBasicPlan
            => _currentPlanName == PlanNames.Basic;

        public bool IsProPlan
            => _currentPlanName == PlanNames.Pro;
        public bool IsPremiumPlan
            => _currentPlanName == PlanNames.Premium;

        public bool IsEnterprisePlan
            => _currentPlanName == PlanNames.Enterprise;
        public bool IsClassicPlan
            => _currentPlanName == PlanNames.Classic;


        /// <summary>
        /// Filled once in the constructor; no shown method adds or removes plans afterwards.
        /// </summary>
        private List<SSLicensePlan> _BrivaRelPlans { get; set; }

        /// <summary>
        /// Backing state for every Is...Plan property and for IsFeatureSupportedByCurrentPlan.
        /// </summary>
        private PlanNames _currentPlanName { get; set; }

        /// <summary>
        /// Any PlanNames value is accepted, including ones with no catalogue entry.
        /// </summary>
        public void SetCurrentPlan(PlanNames NewCurrentPlan)
        {
            _currentPlanName = NewCurrentPlan;
        }

        /// <summary>
        /// Returns the first catalogue entry whose Name matches and throws otherwise. For example,
        /// GetPlan(PlanNames.Classic) throws "Classic plan not found."
        /// </summary>
        public SSLicensePlan GetPlan(PlanNames PlanName)
        {
            var plan = _BrivaRelPlans.Find(x => x.Name == PlanName);
            if (plan is null)
                throw new Exception(PlanName.ToString() + " plan not found.");


            return plan;
        }


        /// <summary>
        /// For Basic, Pro and Premium, the answer comes only from the matching constant list, not
        /// from the catalogue. Classic, and any value not tested below, falls through to false.
        /// </summary>
        public bool IsFeatureSupportedByCurrentPlan(FeatureNames feature)
        {
            if (_currentPlanName == PlanNames.Basic)
                return BuiltInSettingsConstants.BASIC_PLAN_FEATURES_LIST.Contains(feature);

            if (_currentPlanName == PlanNames.Pro)
                return BuiltInSettingsConstants.PRO_PLAN_FEATURES_LIST.Contains(feature);

            if (_currentPlanName == PlanNames.Premium)
                return BuiltInSettingsConstants.PREMIUM_PLAN_FEATURES_LIST.Contains(feature);

            // For Enterprise, the feature must first appear in the Premium catalogue entry and
            // then in the enterprise constant list. If either check fails, control drops to the
            // final false.
            if (_currentPlanName == PlanNames.Enterprise)
            {
                // if you add new plan, this condition should be changed
                if (GetPlan(PlanNames.Premium).Features.Find(x => x.FeatureName == feature) != null)
                    return BuiltInSettingsConstants.ENTERPRISE_PLAN_FEATURES_LIST.Contains(feature);
            }


            return false;
        }


        /// <summary>
        /// Tries Basic, then Pro, then Premium, and returns the first plan whose catalogue entry
        /// lists the feature. Export is under Basic and Pro, so it returns Basic. Columns300 is
        /// only under Pro, so it returns Pro. A feature found nowhere throws.
        /// </summary>
        public PlanNames GetPlanSupportingFeature(FeatureNames feature)
        {

            if (GetPlan(PlanNames.Basic).Features.Find(x => x.FeatureName == feature) != null)
                return PlanNames.Basic;

            if (GetPlan(PlanNames.Pro).Features.Find(x => x.FeatureName == feature) != null)
                return PlanNames.Pro;

            if (GetPlan(PlanNames.Premium).Features.Find(x => x.FeatureName == feature) != null)
                return PlanNames.Premium;

            throw new Exception("None of the plan support the feature " + feature.ToString() + "?");
        }

        /// <summary>
        /// Returns the first plan, in Basic, Pro, Premium order, whose features share at least one
        /// element with lstFeatures under the feature type's equality.
        /// </summary>
        public PlanNames GetPlanSupportingFeatures(List<SSLicensePlanFeature> lstFeatures)
        {
            try
            {
                // Stays Classic when no plan overlaps.
                var plan = PlanNames.Classic;

                if (lstFeatures.Intersect(GetPlan(PlanNames.Basic).Features).Count() > 0)
                    plan = PlanNames.Basic;
                else if (lstFeatures.Intersect(GetPlan(PlanNames.Pro).Features).Count() > 0)
                    plan = PlanNames.Pro;
                else if (lstFeatures.Intersect(GetPlan(PlanNames.Premium).Features).Count() > 0)
                    plan = PlanNames.Premium;


                return plan;
            }
            catch (Exception e)
            {
                // Any exception, such as GetPlan failing or a null lstFeatures rejected by
                // Intersect, is logged and then shown as a warning. The result then falls back to
                // Classic.
                AddinUtilities.HandleError(e.ToString(), MethodBase.GetCurrentMethod().Name);
                AddinUtilities.ShowWarningMsg("Can't get the plan supporting the feature set, plan set to classic");
                return PlanNames.Classic;
            }

        }

        public string GetFeatureDescription(FeatureNames featurename)
        {
            // Flattens the features of every plan in catalogue order and takes the first match. A
            // feature listed under both Basic and Pro therefore gets Basic's wording, e.g.
            // ColumnSizeLimited returns the "Classic plan can import and export..." text.
            return _BrivaRelPlans.SelectMany(x => x.Features).ToList().Find(x => x.FeatureName == featurename).FeatureDescription;
        }


        /// <summary>
        /// Returns readable plan name for user
        /// </summary>
        public string GetPlanName(PlanNames Plan)
        {
            // Maps each known enum value to display text; any other value throws.
            if (Plan == PlanNames.Classic)
                return "Classic";
            if (Plan == PlanNames.Basic)
                return "Basic";
            if (Plan == PlanNames.Pro)
                return "Pro";
            if (Plan == PlanNames.Premium)
                return "Premium";
            if (Plan == PlanNames.Enterprise)
                return "Enterprise";

            throw new Exception("Invalid license plan name");
        }

        /// <summary>
        /// Only appends to the caller's list and never clears it, so entries already there are
        /// kept. A plan other than Basic, Pro or Premium collects nothing to check and leaves the
        /// list unchanged.
        /// </summary>
        public void AreUnsupportedFeaturesUsedInDocument(SSPersistedDocSettings objDocumentSettings, ref List<SSLicensePlanFeature> lstUnsupportedFeaturesInUse, PlanNames LicensePlan)
        {
            List<SSLicensePlanFeature> lstFeaturesToCheck = new List<SSLicensePlanFeature>();
            // Basic checks the features of Basic, Pro and Premium; Pro checks Pro and Premium;
            // Premium checks only its own entry, which the constructor leaves empty.
            if (LicensePlan == PlanNames.Basic)
                lstFeaturesToCheck.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Basic || x.Name == PlanNames.Pro || x.Name == PlanNames.Premium).SelectMany(y => y.Features));

            if (LicensePlan == PlanNames.Pro)
                lstFeaturesToCheck.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Pro || x.Name == PlanNames.Premium).SelectMany(y => y.Features));

            if (LicensePlan == PlanNames.Premium)
                lstFeaturesToCheck.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Premium).SelectMany(y => y.Features));


            // A feature is reported only if IsFeatureUsedInDocument has a case for it that finds
            // evidence. Others, such as Export or ColumnSizeLimited, always return false there.
            foreach (var feature in lstFeaturesToCheck)
            {
                if (IsFeatureUsedInDocument(feature.FeatureName, objDocumentSettings))
                    lstUnsupportedFeaturesInUse.Add(feature);
            }
        }
        /// <summary>
        /// Each case inspects one part of the persisted settings and returns true on the first
        /// evidence of use. A feature name without a case, or a case that finds nothing, breaks out
        /// to false.
        /// </summary>
        public bool IsFeatureUsedInDocument(FeatureNames FeatureToCheck, SSPersistedDocSettings objDocumentSettings)
        {
            switch (FeatureToCheck)
            {
                case FeatureNames.Admin:
                    {
                        // Admin counts as used when any designer setting has a non-empty
                        // created-by, created-date, modified-by or modified-date column name. It
                        // also counts when any export column mapping needs user input, runs VBA
                        // code, or is a read-only title or user name.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.CreatedByColumnName.Length > 0 || x.CreatedDateColumnName.Length > 0 || x.ModifiedByColumnName.Length > 0 || x.ModifiedDateColumnName.Length > 0) > 0 ||
                        objDocumentSettings.lstSSExportSettings.Count(x => x.lstColumnMapping.Count(y => y.MappingType == MappingTypes.User_Input_Required ||
                        y.MappingType == MappingTypes.VBACode ||
                        y.MappingType == MappingTypes.ReadOnlyTitle ||
                        y.MappingType == MappingTypes.ReadOnlyUserName) > 0) > 0)
                            return true;
                        break;
                    }
                case FeatureNames.APIAccess:
                    {
                        // APIAccess is detected by an API lookup, either in a designer column
                        // lookup or in an export integrity check.
                        if (objDocumentSettings.lstSSDesignerSettings.Exists(x => x.lstColumnLookups.Exists(y => y.LookupType == LookupTypes.API)) ||
                        objDocumentSettings.lstSSExportSettings.Exists(x => x.lstIntegrityCheck.Exists(y => y.LookupType == LookupTypes.API)))
                            return true;
                        break;
                    }
                case FeatureNames.Columns100:
                    {
                        // Counts designer settings whose TableType is SyncOrImport, not table
                        // columns. 101 such settings return true and exactly 100 return false.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.TableType == TableTypes.SyncOrImport) > 100)
                            return true;
                        break;
                    }
                case FeatureNames.ConflictMode:
                    {
                        // Conflict detection enabled on either a designer setting or an export
                        // setting is enough.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.IsConflictDetectionEnabled) > 0 ||
                        objDocumentSettings.lstSSExportSettings.Count(x => x.IsConflictDetectionEnabled) > 0)
                            return true;
                        break;
                    }
                case FeatureNames.Filtering:
                    {
                        // Any import filter at all counts as filtering.
                        if (objDocumentSettings.lstSSImportFilters.Count > 0)
                            return true;
                        break;
                    }
                case FeatureNames.MacroPoslExec:
                    {
                        // Non-empty post-save SQL text marks MacroPoslExec as used.
                        if (objDocumentSettings.PostSaveSQLSetting.SQLQueryText.Length > 0)
                            return true;
                        break;
                    }
                case FeatureNames.MergeMode:
                    {
                        // Any designer setting that reports pivoted columns marks MergeMode.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.HasPivotedColumns()) > 0)
                            return true;
                        break;
                    }
                case FeatureNames.Password:
                    {
                        // Password is detected by a non-empty user-defined default value on any
                        // column setting of any designer setting.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Count(y => y.UserDefinedDefaultValue.Length > 0) > 0) > 0)
                            return true;
                        break;
                    }
                case FeatureNames.SQLServerAzureAD:
                    {
                        // Reads the connection's Azure AD flag directly.
                        if (objDocumentSettings.DatabaseConnection.AuthenticationTypeIsAzureAD)
                            return true;
                        break;
                    }
            }

            return false;
        }
    }
}
