/// <summary>
/// Immutable holder: all four values are fixed by the constructor and are only exposed through
/// getters.
/// </summary>
public class Credential
{
    readonly string _applicationName;
    readonly string _userName;
    readonly string _password;
    readonly CredentialType _credentialType;
    public Credential(CredentialType credentialType, string applicationName, string userName, string password)
    {
        _applicationName = applicationName;
        _userName = userName;
        _password = password;
        _credentialType = credentialType;
    }

    public CredentialType CredentialType
    {
        get { return _credentialType; }
    }

    public string ApplicationName
    {
        get { return _applicationName; }
    }

    public string UserName
    {
        get { return _userName; }
    }

    public string Password
    {
        get { return _password; }
    }


    public override string ToString()
    {
        // Arguments are passed as type, application, user name, password. The string-table format
        // decides which of them, including the password, appear.
        return string.Format(A.StringTable.Get(635), CredentialType, ApplicationName, UserName, Password);
    }
}
