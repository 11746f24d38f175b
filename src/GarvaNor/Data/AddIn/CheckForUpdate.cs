using System;

namespace GarvaNor.Data.AddIn
{
    /// <summary>
    /// The version file the version check reads (root element CheckForUpdate): the latest
    /// released version, a message to show with it, and whether to show it when the designer opens.
    /// </summary>
    [Serializable]
    public class CheckForUpdate
    {
        public CheckForUpdate()
        {
            LatestReleaseVersion = "";
            CustomMessage = "";
            ShowWhenOpeningDesigner = false;
        }

        public string LatestReleaseVersion { get; set; }
        public string CustomMessage { get; set; }
        public bool ShowWhenOpeningDesigner { get; set; }
    }
}
