namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// Features that a license plan supports or lacks (ActiveLicensePlan), and the features that
    /// the dialogs check against the current plan.
    /// </summary>
    public enum FeatureNames : int
    {
        TABLES_ALLOWED,
        COLUMNS_IN_SINGLE_TABLE,
        IMPORT_NORECORD_REFRESH,
        POSTSAVE_SQL_NOTALLOWED,
        DROPDOWN_LOOKUPS_NO_INTEGRITY_CHECK,
        USER_DEFINED_DEFAULTS,
        SQL_AUTH_UID_PWD,
        COLUMN_MAPPING_NOT_ALLOWED,
        POSTSAVE_SQL_FOR_WORKSHEET,
        IMPORT_FILTER_ONLY_SQLTS,
        CREATED_BY_MODIFIED_BY_COLUMNS,
        CONFLICT_DETECTION_ALLOWED,
        HEADER_MODE,
        CELL_STYLE_ON_COLUMNS,
        UpgradeExportDataIntegrityChecks,
        DynamicList_DatabaseDriven,
        BrivaRelHelperFunctions,
        UpdateableViews,
        CommercialDatabaseDrivenDropDownLists,
        PivotingPremium,
        ADVANCEEDITEMS
    }

    /// <summary>
    /// The area of the add-in a plan feature belongs to.
    /// </summary>
    public enum FeatureCategories : int
    {
        TABLE_MANIPULATION,
        IMPORT_REFRESH,
        POST_SAVE_SQL,
        DATA_INTEGRITY,
        DATA_MANIPULATION,
        SECURITY,
        COLUMN_MAPPING,
        IMPORT_FILTER,
        CONFLICT_DETECTION
    }
}
