using System;

namespace GarvaNor.Data.AddIn
{
    public class ReferencedAssemblyInfo
    {
        public string Name;
        public string Location;
        public string Version;
        public string FileVersion;
        public ReferencedAssemblyInfo()
        {
            Name = "";
            Location = "";
            Version = "";
            FileVersion = "";
        }
    }
}
