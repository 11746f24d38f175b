using System;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// What the version check remembers between runs (PersistedApplicationSettings.CheckForUpdateSettings).
    /// Versions are "major.minor.build.revision" strings as CompareVersionNumbers reads them.
    /// </summary>
    [Serializable]
    public class CheckForUpdateSettings
    {
        public CheckForUpdateSettings()
        {
            this.LastCheckedDateForUpdate = DateTime.MinValue;
            this.LatestReleaseVersion = "0.0.0.0";
            this.SkippedReleaseVersion = "0.0.0.0";
            this.DesignerUpdateCheckedToday = false;
            this.DesignerUpdateLatestReleaseVersion = "0.0.0.0";
            // MinValue marks the designer check as never run, just as LastCheckedDateForUpdate
            // does for the main check.
            this.DesignerUpdateRecentCheckDate = DateTime.MinValue;
        }

        public DateTime LastCheckedDateForUpdate { get; set; }
        public string LatestReleaseVersion { get; set; }
        public string SkippedReleaseVersion { get; set; }
        public bool DesignerUpdateCheckedToday { get; set; }
        public string DesignerUpdateLatestReleaseVersion { get; set; }
        public DateTime DesignerUpdateRecentCheckDate { get; set; }
    }
}
