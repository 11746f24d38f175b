// Stand-in for the Windows credential store (advapi32 CredRead/CredWrite) behind CredentialManager,
// which exists only on Windows. It keeps the credentials in a file of its own under the user's
// data folder (CredentialStore.xml in the BrivaRel folder of the user's application data), one
// entry per target name; writing a target again replaces its entry. It stores what it is given
// (the add-in hands it passwords it has already encrypted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

public enum CredentialType
{
    Generic = 1
}

public static class CredentialManager
{
    private static readonly object lockObject = new object();

    /// <summary>
    /// The file the credentials are kept in.
    /// </summary>
    public static string StoreFilePath
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BrivaRel", "CredentialStore.xml");
        }
    }

    /// <summary>
    /// The credential saved under the target name, or null when there is none.
    /// </summary>
    public static Credential ReadCredential(string applicationName)
    {
        lock (lockObject)
        {
            foreach (XElement entry in Load().Root.Elements("Credential"))
            {
                if ((string)entry.Attribute("Target") == applicationName)
                {
                    return new Credential(CredentialType.Generic, applicationName, (string)entry.Attribute("UserName"), (string)entry.Attribute("Password"));
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Saves the user name and secret under the target name, replacing what was saved there.
    /// Returns 0 (as the Windows call does on success).
    /// </summary>
    public static int WriteCredential(string applicationName, string userName, string secret)
    {
        lock (lockObject)
        {
            XDocument store = Load();
            List<XElement> existing = new List<XElement>();
            foreach (XElement entry in store.Root.Elements("Credential"))
            {
                if ((string)entry.Attribute("Target") == applicationName)
                    existing.Add(entry);
            }
            existing.ForEach(x => x.Remove());
            store.Root.Add(new XElement("Credential",
                new XAttribute("Target", applicationName),
                new XAttribute("UserName", userName ?? ""),
                new XAttribute("Password", secret ?? "")));
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFilePath));
            store.Save(StoreFilePath);
            return 0;
        }
    }

    private static XDocument Load()
    {
        if (File.Exists(StoreFilePath))
            return XDocument.Load(StoreFilePath);
        return new XDocument(new XElement("Credentials"));
    }
}
