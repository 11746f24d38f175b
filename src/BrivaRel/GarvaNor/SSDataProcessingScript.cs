/*
 * Serializable settings record for one SQL script tied to sheets. Its constructor gives every
 * property a value, starting disabled as a PreSaveScript with empty text and empty sheet
 * collections.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel.GarvaNor
{
    [Serializable]
    public class SSDataProcessingScript
    {
        public SSDataProcessingScript()
        {
            Name = string.Empty;
            ScriptType = DataProcessingScriptType.PreSaveScript;
            IsEnabled = false;
            ExecuteForAllSheets = false;
            lstSheetsToExecute = new List<string>();
            // Held as a HashSet, unlike lstSheetsToExecute, so it keeps each sheet name at most
            // once and in no set order. It starts empty, not null.
            prevLstSheetsToExecute = new HashSet<string>();
            SQLQueryText = string.Empty;
            ConfirmationText = string.Empty;
            LastUsedScript = false;
            RefreshDataWhenUserExecutedScript = false;
        }

        public string Name { get; set; }

        public DataProcessingScriptType ScriptType { get; set; }

        public bool IsEnabled { get; set; }

        public bool ExecuteForAllSheets { get; set; }

        public List<string> lstSheetsToExecute { get; set; }

        public HashSet<string> prevLstSheetsToExecute { get; set; }

        public string SQLQueryText { get; set; }

        public string ConfirmationText { get; set; }

        public bool LastUsedScript { get; set; }

        public bool RefreshDataWhenUserExecutedScript { get; set; }
    }
}
