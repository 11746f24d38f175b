/*
 * Enumerations shared across the add-in: column mappings, logging, document and application modes,
 * wizard steps, filters, SQL Server column types, save errors, server editions, sorting, proxy,
 * Excel versions, table kinds, plans, user identifiers, installer kind and calculation methods.
 * Every enum except PlanNames numbers its members by position from 0. Inserting or reordering
 * members therefore shifts the values of the ones after them, and any place that stores or casts
 * these as int would then read a different member.
 */
using System;

namespace BrivaRel.GarvaNor
{
    public enum MappingTypes : int
    {
        UnusedDBColumn,
        CreatedDateTime,
        CreatedBy,
        ModifiedDateTime,
        ModifiedBy,
        InsertSQLUserName,
        InsertFilterValue,
        MapToSpreadsheet,
        PivotKeyColumn,
        MapToSQLQuery
    }

    public enum LogLevel : int
    {
        Normal,
        High,
        Debug
    }
    public enum ParameterType : int
    {
        WindowsUser,
        Text
    }
    public enum SSDocumentMode :int
    {
        DesignMode,
        UserMode,
        CLIENT,
        TemplateDocument,
        UpdateBrivaRelTable,
        SSDocumentModeWorksheet
       
    }

    /// <summary>
    /// None is 0, the default of any field of this type, and the value SSLicenseInfo starts
    /// ApplicationModeOverride at.
    /// </summary>
    public enum SSApplicationMode : int
    {
        None,
        Designer,
        DataUser,
        Client,
        Server,
        Production,
        Default,
        SaveAsTemplate,
        Local_DB,
        BrivaRelFree,
        EditExistingTable,
        UpdateBrivaRelTable,
        SSApplicationModeAppStudio,
        SSApplicationModeExcel
    }

    public enum WizardSteps : int
    {
        SelectTable,
        SetupFK,
        SelectCell,
        SelectColumns,
        SetProperties,
        Canceled,
        Finished
    }

    public enum DesignerFilterTypes : int
    {
        NewFilter,
        ColumnFilter,
        CustomWHERE
    }
    /// <summary>
    /// DatabaseColumnInfo reads SQL type names into this with a case-insensitive Enum.TryParse, so
    /// each member must be spelled like the type name. "datetime2" gives Datetime2, while a name
    /// with no member, such as "geography", gives Undefined.
    /// </summary>
    public enum DatabaseColumnTypes : int
    {
        /// <summary>
        /// Int is 0, and it is the type a DatabaseColumnInfo built by its parameterless constructor
        /// starts with.
        /// </summary>
        Int,
        Bigint,
        Smallint,
        Tinyint,
        Money,
        Smallmoney,
        Numeric,
        Decimal,
        Float,
        Real,
        Varchar,
        Nvarchar,
        Char,
        Nchar,
        Date,
        Datetime,
        Datetime2,
        Smalldatetime,
        Datetimeoffset,
        Bit,
        Uniqueidentifier,
        Text,
        Ntext,
        Time,
        Xml,
        Binary,
        Varbinary,
        Timestamp,
        Sql_variant,
        Double,
        Single,
        /// <summary>
        /// Undefined sits in the middle of the list, at 31, not at the end.
        /// </summary>
        Undefined,
        Mediumint,
        Timespan,
        Uniqueier
    }

    public enum DataSaveErrorType:int
    {
        DeleteInvalidValue,
        InsertInvalidValue,
        UpdateInvalidValue,
        DeleteValidated,
        InsertValidated,
        UpdateValidated,
        None,
        RowBeforeSave,
        RowSaveError,
        DataTableError,
        Unknown,
        PostUpdateError,
        DataProcessingError,
        ErrorOnParameterSetValue,
        SQLException,
        SavedSuccessfully,
        SPAlterationFailed,
        XMLSavingError
    }
    public enum DesignerSettingsErrors : int
    {
        NoError,
        NoKeyColumn,
        KeysNotUnique
    }

    public enum SQLServerEditions : int
    {
        Enterprise_Edition,
        EnterpriseEdition_Core_based_Licensing,
        Enterprise_Evaluation_Edition,
        Business_Intelligence_Edition,
        Developer_Edition,
        Express_Edition,
        Express_Edition_with_Advanced_Services,
        Standard_Edition,
        Web_Edition,
        SQL_Azure,
        NotDetected
    }
    public enum SSSortOrder : int
    {
        AtoZ,
        ZtoA
    }
    public enum ProxySetting : int
    {
        No,
        Auto,
        Manual
        
    }
    public enum ExcelVersion : int
    {
        Excel2007,
        Excel2010,
        Excel2013,
        Excel2013_365,
        Excel2016,
        Excel2016_365,
        NotIdentified
    }
    public enum TableType : int
    {
        Table,
        View,
        IsTemporalTable,
        HEADER
    }

    /// <summary>
    /// Values go up in steps of ten, so an int such as 15 matches no member. Cast to PlanNames, it
    /// prints as "15", and GetDescription also returns "15".
    /// </summary>
    public enum PlanNames: int
    {
        /// <summary>
        /// Classic is 0, the default of a PlanNames field.
        /// </summary>
        Classic = 0,
        Basic = 10,
        Pro = 20,
        Premium = 30,
        Enterprise = 40,
        Custom = 50,
        Lite = 60,
        Standard = 70,
        Minus_TWENTY_SIX = -26
    }

    public enum UserIdentifier : int
    {
        Domain_Username,
        UserPrincipalName
    }

    public enum InstallerType : int
    {
        PerUser,
        PerMachine
    }

    public enum DesignerColumnFilterOperatorType : int
    {
        NumberFilter,
        TextFilter,
        DateFilter,
        BitFilter,
        NotApplicable
    }

    public enum ExcelCalculationMethod : int
    {
        Manual,
        SemiAutomatic,
        Automatic
    }
}
