// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// the Xl* enums, with only the members the add-in uses.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlCellType { xlCellTypeVisible = 12 }
    public enum XlColorIndex { xlColorIndexNone = -4142 }
    public enum XlDVAlertStyle { xlValidAlertStop = 1 }
    public enum XlDVType { xlValidateList = 3 }
    public enum XlFileAccess { xlReadOnly = 3 }
    public enum XlFormatConditionOperator { xlBetween = 1 }
    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
    public enum XlDeleteShiftDirection { xlShiftUp = -4162, xlShiftToLeft = -4159 }
    public enum XlListObjectSourceType { xlSrcRange = 1 }
    public enum XlMousePointer { xlDefault = -4143, xlWait = 2 }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
    public enum XlPasteType { xlPasteFormats = -4122, xlPasteFormulas = -4123 }
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108 }
    public enum XlYesNoGuess { xlYes = 1 }
}
