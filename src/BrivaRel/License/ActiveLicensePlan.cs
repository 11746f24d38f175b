/*
 * Holds the add-in's license plans and the plan currently in force. It answers which plan offers a
 * feature and whether a document's saved settings use features the plan lacks. The constructor
 * builds one fixed catalogue in which each feature belongs to a single plan: Basic and Pro carry
 * their own features and Premium starts empty, while Enterprise and Classic get no plan object.
 * The current plan starts at Basic and changes only through SetCurrentPlan. Lookups go through
 * GetPlan, which throws for a plan missing from the catalogue, and document checks hand each
 * higher-plan feature to IsFeatureUsedInDocument.
 */
namespace BrivaRel.License
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Reflection;

    using BrivaRel.GarvaNor;
    using BrivaRel.GarvaNor.Data;

    public class ActiveLicensePlan
    {
        /// <summary>
        /// Plan catalogue, filled only in the constructor; GetPlan looks plans up here by name, so
        /// if a name were added twice the first entry would win.
        /// </summary>
        private System.Collections.Generic.List<SSLicensePlan> _BrivaRelPlans {get; set;}
        /// <summary>
        /// Backing value for CurrentPlanName and the Is...Plan checks; it defaults to Basic and is
        /// replaced wholesale by SetCurrentPlan.
        /// </summary>
        private BrivaRel.GarvaNor.PlanNames _currentPlanName {get; set;}

        public BrivaRel.GarvaNor.PlanNames CurrentPlanName { get { return _currentPlanName; } }

        public ActiveLicensePlan()
        {
			// A new instance behaves as Basic until SetCurrentPlan is called.
			_currentPlanName = BrivaRel.GarvaNor.PlanNames.Basic;
            _BrivaRelPlans = new System.Collections.Generic.List<SSLicensePlan>();

            // Plans do not inherit the features of lower plans, so a feature check against a plan
            // sees only the entries added to that plan here.
            var objBasicPlan = new SSLicensePlan(BrivaRel.GarvaNor.PlanNames.Basic);
			                                     
			// Each feature pairs a FeatureNames value with a resource text, which
			// GetFeatureDescription later returns, and a category.
			objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.TABLES_ALLOWED, 
				Properties.Resources.BasicLicensed_TablesAllowed, BrivaRel.GarvaNor.FeatureCategories.TABLE_MANIPULATION));

            objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.COLUMNS_IN_SINGLE_TABLE, 
				Properties.Resources.BasicLicensed_ColumnsPerTable, BrivaRel.GarvaNor.FeatureCategories.TABLE_MANIPULATION));
            
            objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.IMPORT_NORECORD_REFRESH, 
				Properties.Resources.BasicLicensed_ImportRefreshNotAllowed, BrivaRel.GarvaNor.FeatureCategories.IMPORT_REFRESH));

            objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.POSTSAVE_SQL_NOTALLOWED, 
				Properties.Resources.BasicLicensed_PostsaveSqlNotAllowed, BrivaRel.GarvaNor.FeatureCategories.POST_SAVE_SQL));
			
			objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.DROPDOWN_LOOKUPS_NO_INTEGRITY_CHECK,
				Properties.Resources.BasicLicensed_DropdownLookupsNoIntegrityChecks, BrivaRel.GarvaNor.FeatureCategories.DATA_INTEGRITY));

			objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.USER_DEFINED_DEFAULTS, 
				Properties.Resources.BasicLicensed_UserDefinedDefaults, BrivaRel.GarvaNor.FeatureCategories.DATA_MANIPULATION));

			objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.SQL_AUTH_UID_PWD, 
			    Properties.Resources.QuestLicensed_SqlAuthUidPwd, BrivaRel.GarvaNor.FeatureCategories.SECURITY));

            objBasicPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.COLUMN_MAPPING_NOT_ALLOWED, 
			    Properties.Resources.BasicLicensed_ColumnMappingNotAllowed, BrivaRel.GarvaNor.FeatureCategories.COLUMN_MAPPING));

			this._BrivaRelPlans.Add(objBasicPlan);

            var objProPlan = new SSLicensePlan(BrivaRel.GarvaNor.PlanNames.Pro);
			                                                
			objProPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.POSTSAVE_SQL_FOR_WORKSHEET,
			    Properties.Resources.ProLicensed_PostsaveSqlForWorksheet, BrivaRel.GarvaNor.FeatureCategories.POST_SAVE_SQL));
			                                                
			objProPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.IMPORT_FILTER_ONLY_SQLTS, 
			    Properties.Resources.ProLicensed_ImportFilterOnlySqlTs, BrivaRel.GarvaNor.FeatureCategories.IMPORT_FILTER));

			objProPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.CREATED_BY_MODIFIED_BY_COLUMNS, 
				Properties.Resources.ProLicensed_CreatedByModifiedByColumns, BrivaRel.GarvaNor.FeatureCategories.TABLE_MANIPULATION));

			objProPlan.Features.Add(new SSLicensePlanFeature(BrivaRel.GarvaNor.FeatureNames.CONFLICT_DETECTION_ALLOWED, 
			    Properties.Resources.ProLicensed_ConflictDetectionAllowed, BrivaRel.GarvaNor.FeatureCategories.CONFLICT_DETECTION));

            this._BrivaRelPlans.Add(objProPlan);

            // Premium is registered with no features, so lookups against it find nothing. No
            // Enterprise or Classic plan is created, so GetPlan throws for those names.
            var objPremiumPlan = new SSLicensePlan(BrivaRel.GarvaNor.PlanNames.Premium);

            this._BrivaRelPlans.Add(objPremiumPlan);
        }

        /// <summary>
        /// This method helps to set Current Plan
        /// </summary>
        /// <param name="NewCurrentPlan">New value of Plan</param>
        public void SetCurrentPlan(BrivaRel.GarvaNor.PlanNames NewCurrentPlan)
        {
            // No check is made; Enterprise and Classic are accepted even though the constructor
            // builds no plan for them.
            _currentPlanName = NewCurrentPlan;
        }

        /// <summary>
        /// Each Is...Plan property is a plain comparison with the current plan, so at most one of
        /// the five is true at a time.
        /// </summary>
        public bool IsBasicPlan
        {
            get { return _currentPlanName == BrivaRel.GarvaNor.PlanNames.Basic; }
        }

        public bool IsProPlan
        {
            get { return _currentPlanName == BrivaRel.GarvaNor.PlanNames.Pro; }
        }

        public bool IsPremiumPlan
        {
            get { return _currentPlanName == BrivaRel.GarvaNor.PlanNames.Premium; }
        }

        public bool IsEnterprisePlan
        {
            get { return _currentPlanName == BrivaRel.GarvaNor.PlanNames.Enterprise; }
        }

        public bool IsClassicPlan
        {
            get { return _currentPlanName == BrivaRel.GarvaNor.PlanNames.Classic; }
        }

        /// <summary>
        /// This method returns the plan for given plan name
        /// </summary>
        /// <param name="PlanName"></param>
        /// <returns></returns>
        public SSLicensePlan GetPlan(PlanNames PlanName)
        {
            // List.Find returns the first plan with this name, or null when none matches.
            var plan = _BrivaRelPlans
                .Find(x => x.Name == PlanName);

            if (plan != null)
            {
                return plan;
            }
            else
            {
                // Reached for Enterprise and Classic as the catalogue is built, and for any other
                // name without an entry.
                throw new System.Exception(PlanName.ToString()
                    + @" is not a valid plan name. Please report this issue to support.");
            }
        }

        /// <summary>
        /// This metod returns true if the specified feature is supported by the current license plan. else return false.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool IsFeatureSupportedByCurrentPlan(FeatureNames feature)
        {
            // Only the current plan's own feature list is checked, so a feature registered under
            // Basic reports false while Pro is current. For example, with Pro current,
            // CONFLICT_DETECTION_ALLOWED gives true and TABLES_ALLOWED gives false.
            if (_currentPlanName == PlanNames.Basic)
            {
                return GetPlan(PlanNames.Basic).Features.Find(x => x.FeatureName == feature) != null;
            }
            else if (_currentPlanName == PlanNames.Pro)
            {
                return GetPlan(PlanNames.Pro).Features.Find(x => x.FeatureName == feature) != null;
            }
            else if (_currentPlanName == PlanNames.Premium)
            {
                return GetPlan(PlanNames.Premium).Features.Find(x => x.FeatureName == feature) != null;
            }
            else if (_currentPlanName == PlanNames.Enterprise)
            {
                if(GetPlan(PlanNames.Enterprise).Features.Find(x => x.FeatureName == feature) != null)
                    return true;
            }
			
			// A Classic current plan reaches this line and reports every feature as unsupported.
			return false;
        }

        /// <summary>
        /// This method takes a Feature as input and returns name of the lowest plan supporting the feature.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public PlanNames GetPlanSupportingFeature(FeatureNames feature)
        {
            // Plans are tried from Basic upward and the first one listing the feature wins; since
            // each feature sits in one plan, this is the plan that owns it. For example,
            // IMPORT_FILTER_ONLY_SQLTS is absent from Basic and found in Pro, giving Pro.
            if (GetPlan(PlanNames.Basic).Features.Find(x => x.FeatureName == feature) != null)
            {
                return PlanNames.Basic;
            }

            if (GetPlan(PlanNames.Pro).Features.Find(x => x.FeatureName == feature) != null)
            {
                return PlanNames.Pro;
            }

            if (GetPlan(PlanNames.Premium).Features.Find(x => x.FeatureName == feature) != null)
            {
                return PlanNames.Premium;
            }

            // Features owned by no catalogue plan, such as HEADER_MODE or CELL_STYLE_ON_COLUMNS as
            // built here, end up here.
            throw new System.Exception(@"This feature" + feature.ToString() + @" has not been added to this release");
        }

        /// <summary>
        /// Compares the given features with each plan's list using Intersect, which relies on
        /// SSLicensePlanFeature's own equality. It returns the plan one step above the first plan
        /// that shares a feature.
        /// </summary>
        public PlanNames GetPlanSupportingFeatures(List<SSLicensePlanFeature> lstFeatures)
        {
            try
            {
                // Basic is the result when no listed feature matches Basic, Pro or Premium,
                // including when the list is empty.
                var lowestPlanNameForFeatures = PlanNames.Basic;
                // Checked in the order Basic, Pro, Premium with else-if, so only the first
                // overlapping plan counts. A list holding one Basic and one Pro feature yields
                // Pro, and one holding only Pro features yields Premium.
                if (lstFeatures.Intersect(GetPlan(PlanNames.Basic).Features).Count() > 0)
                {
                    lowestPlanNameForFeatures = PlanNames.Pro;
                }
                else if (lstFeatures.Intersect(GetPlan(PlanNames.Pro).Features).Count() > 0)
                {
                    lowestPlanNameForFeatures = PlanNames.Premium;
                }
                else if (lstFeatures.Intersect(GetPlan(PlanNames.Premium).Features).Count() > 0)
                {
                    lowestPlanNameForFeatures = PlanNames.Enterprise;
                }

                return lowestPlanNameForFeatures;
            }
            catch (Exception ex)
            {
            	// Any failure, such as a null list, is logged with this method's name and shown to
            	// the user as a warning. The method then answers Basic rather than rethrowing.
            	AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
				AddinUtilities.ShowWarningMsg(Properties.Resources.LicensePlanHandleFailed);
                return PlanNames.Basic;
            }
        }

        public string GetFeatureDescription(FeatureNames featurename)
        {
            // Searches the features of all plans in catalogue order and returns the first match's
            // description. If no plan lists the name, Find returns null and the property access
            // throws NullReferenceException.
            return (_BrivaRelPlans.SelectMany(x => x.Features).ToList().Find(x => x.FeatureName == featurename).FeatureDescription);
        }

        /// <summary>
        /// Maps a plan to display text. Classic uses a fixed English string instead of a resource,
        /// and any value not listed below throws.
        /// </summary>
        public string GetPlanName(PlanNames Plan)
		{
			if (Plan == PlanNames.Basic)
			{
				return Properties.Resources.PlanBasic;
			}

			if (Plan == PlanNames.Pro)
			{
				return Properties.Resources.PlanPro;
			}  
			
			if (Plan == PlanNames.Premium)
			{
				return Properties.Resources.PlanPremium;
			}  
			
			if (Plan == PlanNames.Enterprise)
			{
				return Properties.Resources.PlanEnterprise;
			}
			
			if(Plan == PlanNames.Classic)
			{
				return "SQL Spreads using Classic License Scheme";
			}
			
			throw new System.Exception("Plan not found, Please talk to adminstrator.");
		}

        /// <summary>
        /// Collects into the caller's list each feature that belongs to a plan above LicensePlan
        /// and that the document's saved settings use. The list is appended to, not cleared, so
        /// repeated calls on the same list add the same features again.
        /// </summary>
        public void AreUnsupportedFeaturesUsedInDocument(SSPersistedDocSettings objDocumentSettings, ref List<SSLicensePlanFeature> lstUnsupportedFeaturesInUse, PlanNames LicensePlan)
        {
            var allFeatureByOtherPlans = new List<SSLicensePlanFeature>(); // Features which are available for other plans
            // Basic gathers features from every higher plan; the Enterprise name matches nothing
            // in the catalogue, so only Pro and Premium contribute. For Enterprise or Classic no
            // branch runs and nothing is reported.
            if (LicensePlan == PlanNames.Basic)
            {
                allFeatureByOtherPlans.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Pro ||
                    x.Name == PlanNames.Premium ||
                    x.Name == PlanNames.Enterprise).SelectMany(y => y.Features));
            }

            if (LicensePlan == PlanNames.Pro)
            {
                allFeatureByOtherPlans.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Premium ||
                    x.Name == PlanNames.Enterprise).SelectMany(y => y.Features));
            }

            if (LicensePlan == PlanNames.Premium)
            {
                allFeatureByOtherPlans.AddRange(_BrivaRelPlans.FindAll(x => x.Name == PlanNames.Enterprise).
                    SelectMany(y => y.Features));
            }

            // For example, for a Basic document with conflict detection enabled on a designer
            // setting, CONFLICT_DETECTION_ALLOWED from Pro is added.
            foreach (var feature in allFeatureByOtherPlans)
            {
                if (IsFeatureUsedInDocument(feature.FeatureName, objDocumentSettings))
                {
                    lstUnsupportedFeaturesInUse.Add(feature);
                    continue;
                }
            }
        }

        /// <summary>
        /// Inspects the saved document settings for signs of one feature. Features without a case,
        /// and cases whose test fails, return false.
        /// </summary>
        public bool IsFeatureUsedInDocument(FeatureNames FeatureToCheck, SSPersistedDocSettings objDocumentSettings)
        {
            switch (FeatureToCheck)
            {
                case FeatureNames.CREATED_BY_MODIFIED_BY_COLUMNS:
                    {
                        // True when any designer setting names at least one of the four audit
                        // columns; an empty name means that column is not used.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.CreatedByColumnName.Length > 0
                            || x.CreatedDateColumnName.Length > 0
                            || x.ModifiedByColumnName.Length > 0
                            || x.ModifiedDateColumnName.Length > 0) > 0)
                        {
                            return true;
                        }
                    }
                    break;

                case FeatureNames.DROPDOWN_LOOKUPS_NO_INTEGRITY_CHECK:
                    {
                        // Dropdown lookups count whether they are configured on designer columns
                        // or in an export setting's integrity checks.
                        if (objDocumentSettings.lstSSDesignerSettings.Exists(x => x.lstColumnLookups.Exists(y => y.LookupType
                            == LookupTypes.DROPDOWN)))
                        {
                            return true;
                        }
                        else if (objDocumentSettings.lstSSExportSettings.Exists(x => x.lstIntegrityCheck.Exists(y => y.LookupType
                                == LookupTypes.DROPDOWN)))
                            return true;
                    }
                    break;

                case FeatureNames.HEADER_MODE:
                    {
                        // As built, the catalogue has no HEADER_MODE feature, so only direct
                        // callers reach this case.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.TableType == TableType.HEADER) > 0)
                        {
                            return true;
                        }
                    }
                    break;
                case FeatureNames.IMPORT_FILTER_ONLY_SQLTS:
                    {
                        // Any saved import filter counts as use.
                        if (objDocumentSettings.lstSSImportFilters.Count > 0)
                        {
                            return true;
                        }
                    }
                    break;
                case FeatureNames.POSTSAVE_SQL_FOR_WORKSHEET:
                    {
                        // A non-empty post-save query text means the worksheet-level post-save SQL
                        // is in use.
                        if (objDocumentSettings.PostSaveSQLSetting.SQLQueryText.Length > 0)
                        {
                            return true;
                        }
                    }
                    break;
                case FeatureNames.USER_DEFINED_DEFAULTS:
                    {
                        // True when any column of any designer setting has a non-empty
                        // user-defined default.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.lstColumnSettings.Count(y => y.UserDefinedDefaultValue.Length > 0) > 0) > 0)
                        {
                            return true;
                        }
                    }
                    break;

                case FeatureNames.CONFLICT_DETECTION_ALLOWED:
                    {
                        // Conflict detection counts if it is enabled on either a designer setting
                        // or an export setting.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.IsConflictDetectionEnabled) > 0
                            || objDocumentSettings.lstSSExportSettings.Count(x => x.IsConflictDetectionEnabled) > 0)
                        {
                            return true;
                        }
                    }
                    break;

                case FeatureNames.CELL_STYLE_ON_COLUMNS:
                    {
                        // Tested through pivoted columns on any designer setting.
                        if (objDocumentSettings.lstSSDesignerSettings.Count(x => x.HasPivotedColumns()) > 0)
                        {
                            return true;
                        }
                    }
                    break;
                case FeatureNames.SQL_AUTH_UID_PWD:
                    {
                        if (objDocumentSettings.DatabaseConnection.AuthenticationTypeIsAzureAD)
                        {
                            return true;
                        }
                    }
                    break;
            }

            // Shared result for unmatched features and for cases whose checks found nothing.
            return false;
        }
	}
}
