namespace BrivaRel
{
    /// <summary>
    /// What to do when another table is selected for a sheet whose design the user has changed
    /// (dlgSelectNewTableOverwriteConfirmation).
    /// </summary>
    public enum SSDesignerChanges : int
    {
        /// <summary>Design the new table on a new sheet; this sheet keeps its design.</summary>
        NewSheet,
        /// <summary>Keep this sheet and its column settings, mapped to the new table.</summary>
        ReUseSheetNewDesign,
        /// <summary>Replace this sheet's design with a new one for the new table.</summary>
        OverwriteDesign
    }
}
