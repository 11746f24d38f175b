/*
 * Extension methods that tie workbook-level defined names to worksheets, so a sheet can be
 * identified by a stored name rather than by its tab name. Each defined name refers to all cells
 * of one sheet. Lookups walk the SSManagedSheetNames entries, skip names that are missing or have
 * broken references, and compare the referenced sheet's name with the target's.
 * GetOrAddStaticSheetName creates and records a new name when none matches, and
 * DeleteStaticSheetName removes a name from both the workbook and the collection.
 */
namespace BrivaRel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;

  using Microsoft.Office.Interop.Excel;
  using BrivaRel.GarvaNor;
  using Excel = Microsoft.Office.Interop.Excel;

  public static class SSStaticSheetNamesExtensions
  {

    public static string GetWorksheetName(this SSManagedSheetNames lstStaticSheetNames, Microsoft.Office.Interop.Excel.Workbook objWB, string strStaticSheetName)
    {
      try
      {
        var localWSName = "";

        // An absent or broken name yields an empty string rather than an error.
        if (ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, strStaticSheetName))
        {
          var objNAm = objWB.Names.Item(strStaticSheetName);

          localWSName = objNAm.RefersToRange.Worksheet.Name;
        }

        return localWSName;
      }
      catch (Exception ex)
      {
        // The error is reported here and then replaced, so callers only see the generic message
        // and not the original exception.
        AddinUtilities.HandleError(ex.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);
        throw new Exception("Unable to complete action need");
      }
    }

    public static string GetStaticSheetName(this SSManagedSheetNames lstStaticSheetNames, Worksheet objExcelWS)
    {
      var retVal = "";

      // The first matching entry wins, so collection order decides if two names point at the same
      // sheet; an empty string means no match.
      foreach (var staticSheetnameEntry in lstStaticSheetNames)
      {
        if (ExcelWorkbookUtilities.IsNameAndReferenceValid(objExcelWS.Parent, staticSheetnameEntry))
        {
          if (objExcelWS.Parent.Names.Item(staticSheetnameEntry).RefersToRange.Worksheet.Name == objExcelWS.Name)
          {
            retVal = staticSheetnameEntry;
            break;
          }
        }
      }

      return retVal;
    }

    public static string GetOrAddStaticSheetName(this SSManagedSheetNames lstStaticSheetNames, Worksheet objExcelSheetToGetStaticNameFor)
    {
      var blnStaticSheetNameExists = false;
      var localstaticSheetName = "";

      //Check if static sheet ID exists in names
      foreach (var staticSheetnameEntry in lstStaticSheetNames)
      {
        if (ExcelWorkbookUtilities.IsNameAndReferenceValid(objExcelSheetToGetStaticNameFor.Parent, staticSheetnameEntry))
        {
          if (objExcelSheetToGetStaticNameFor.Parent.Names.Item(staticSheetnameEntry).RefersToRange.Worksheet.Name == objExcelSheetToGetStaticNameFor.Name)
          {
            blnStaticSheetNameExists = true;
            localstaticSheetName = staticSheetnameEntry;
            break;
          }
        }
      }
      // This lookup repeats GetStaticSheetName's loop, so a new name is only created when no valid
      // entry already points at this sheet.
      if (!blnStaticSheetNameExists)
      {
        // A GUID with its dashes removed is 32 hex characters, which keeps the generated name
        // unique and free of characters a defined name cannot contain.
        var strSSStaticSheetNameUID = SSWorksheet.SSStaticSheetNamePrefix + Guid.NewGuid().ToString().Replace("-", ""); // create a new sheet id name. 
        // The whole-sheet address is produced in R1C1 style, and the sheet name is quoted so that
        // names with spaces, such as "My Data", still parse.
        string objExcelStaticSheetRefersToAddressToName = objExcelSheetToGetStaticNameFor.Cells.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlR1C1];
        //You cant set the value of a.RefersToRange, but you can set a.RefersTo with the range address
        var objExcelStaticWorksheetName = objExcelSheetToGetStaticNameFor.Parent.Names.Add(
          strSSStaticSheetNameUID,
          "='" + objExcelSheetToGetStaticNameFor.Name + "'!" + objExcelStaticSheetRefersToAddressToName,
          Globals.SSAddIn.ShowHiddenNamedRangedForDebugging);
        // The new name is recorded in the collection as well, so later lookups find it without
        // creating another.
        lstStaticSheetNames.Add(strSSStaticSheetNameUID);
        localstaticSheetName = strSSStaticSheetNameUID;
      }

      return localstaticSheetName;
    }

    public static void DeleteStaticSheetName(this SSManagedSheetNames lstStaticSheetNames,
      string strStaticSheetNameToDelete, Microsoft.Office.Interop.Excel.Workbook objWB)
    {
      // Only the name's existence is checked, not its reference, so names whose sheet was deleted
      // can still be removed.
      if (ExcelWorkbookUtilities.IsNameValid(objWB, strStaticSheetNameToDelete))
      {
        objWB.Names.Item(strStaticSheetNameToDelete).Delete();
      }

      var blnRemoved = lstStaticSheetNames.Remove(strStaticSheetNameToDelete);
    }

    public static List<string> GetDeletedWorksheetsStaticNames(this SSManagedSheetNames lstStaticSheetNames, Microsoft.Office.Interop.Excel.Workbook objWB)
    {
      var deletedStaticSheetNames = new List<string>();

      foreach (var strStaticSheetNameEntry in lstStaticSheetNames)
      {
        // A missing name or a broken reference both count as a deleted sheet.
        if (!ExcelWorkbookUtilities.IsNameAndReferenceValid(objWB, strStaticSheetNameEntry))
        {
          deletedStaticSheetNames.Add(strStaticSheetNameEntry);
        }
      }
      return deletedStaticSheetNames;
    }

    public static List<string> GetVisibleStaticSheetNames(this SSManagedSheetNames lstStaticSheetNames, Microsoft.Office.Interop.Excel.Workbook objWB)
    {
      // If the hidden sheet has no static name, this is an empty string and the filter removes
      // nothing.
      var hiddenStaticSheetName = lstStaticSheetNames.GetStaticSheetName((Worksheet)objWB.Worksheets[GarvaNor.Common.SSHiddenWorksheetName]);

      return lstStaticSheetNames.Where(n => n != hiddenStaticSheetName).ToList();

    }
  }


}
