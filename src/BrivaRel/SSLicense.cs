/*
 * Checks a license key with the QlmLicense library and records the outcome in this object's
 * properties, which callers read afterwards, for example through IsLicenseValid.
 * ValidateLicenseKey defines the product from CInfo values and validates the key. Only if none of
 * the time-bomb, local-machine, floating-user or site bits are set does it go on to read the
 * license type, mode and common-key flag from feature values and choose a branch. Server-mode keys
 * are revalidated against a server name, and user-mode keys reported as copied are revalidated
 * against a machine key from GetMachineKey. The branches set LicenseStatus and LicenseMessage, and
 * some also set DaysLeft and TotalDays.
 */
using System;
using InteractiveStudios;
using InteractiveStudios.QlmLicenseLib;
using BrivaRel.GarvaNor;

namespace BrivaRel
{
    /// <summary>
    /// Holds the result of the last ValidateLicenseKey call, so the properties only mean something
    /// after that call; a new instance reports an invalid client license.
    /// </summary>
    public class SSLicense
    {
        #region Constructors
        public SSLicense()
        {
            // NotValid here makes IsLicenseValid return false until a validation succeeds, and
            // LicenseMode keeps its default of UserMode.
            LicenseStatus = enumLicenseStatus.NotValid;
            LicenseType = SSApplicationMode.Client;
            LicenseMessage = "";
        }
        #endregion
        #region Properties

        /// <summary>
        /// Set by ValidateLicenseKey, including its catch block; IsLicenseValid accepts only
        /// ConfirmedServerLicense, ValidActivation and ValidEvaluation.
        /// </summary>
        public enumLicenseStatus LicenseStatus { get; set; }

        /// <summary>
        /// Client or Server, from feature set 0 via GetLicenseType; it picks the message wording
        /// and is also part of the machine key.
        /// </summary>
        public SSApplicationMode LicenseType { get; set; }
        public enumLicenseMode LicenseMode { get; set; }

        public string LicenseMessage { get; set; }
        /// <summary>
        /// DaysLeft and TotalDays are written only by the time-bomb and floating-user branches when
        /// days remain, and other outcomes leave earlier values in place.
        /// </summary>
        public int DaysLeft { get; set; }
        public int TotalDays { get; set; }
        /// <summary>
        /// True when the value from feature set 64 has bit 64 set.
        /// </summary>
        public bool IsCommonLicenseKey { get; set; }
        #endregion
        #region Methods

        #region Public

        /// <summary>
        /// Passes an empty server name, so a server-mode key ends in ServerLicense, which
        /// IsLicenseValid does not accept, rather than being confirmed.
        /// </summary>
        public void ValidateLicenseKey(string strLicenseKey)
        {
            ValidateLicenseKey(strLicenseKey, "");
        }

        /// <summary>
        /// strServerName must not be null, because its Length is read in the server-mode branch. A
        /// new QlmLicense is created on each call, but this object's properties are overwritten in
        /// place.
        /// </summary>
        public void ValidateLicenseKey(string strLicenseKey, string strServerName)
        {
            try
            {
                QlmLicense objQLicense = new QlmLicense();

                // The product code, name and public key come from CInfo, and the same key is
                // passed here and to ValidateLicense.
                objQLicense.DefineProduct(  CInfo.ProductCode
                                            , ""
                                            , CInfo.ProductName
                                            , CInfo.PublicKey
                                            , ""
                                            , strLicenseKey);
                string strMessage = objQLicense.ValidateLicense(strLicenseKey);
                // GetStatus returns flags, so each test below masks a single ELicenseStatus bit.
                // The status is read again after every ValidateLicenseEx call, so later tests see
                // the revalidated result.
                ELicenseStatus objlicenseStatus = (ELicenseStatus)(objQLicense.GetStatus());

                if (objQLicense.IsValid())
                {
                    // A first status carrying any of these four binding bits skips the detailed
                    // checks and ends in the NotValid branch near the end, with the raw status
                    // logged.
                    if ((objlicenseStatus & ELicenseStatus.BOUNDTOTIMEBOMB) != ELicenseStatus.BOUNDTOTIMEBOMB
                        && (objlicenseStatus & ELicenseStatus.BOUNDTOLOCALMACHINE) != ELicenseStatus.BOUNDTOLOCALMACHINE
                        && (objlicenseStatus & ELicenseStatus.BOUNDTOFLOATINGUSER) != ELicenseStatus.BOUNDTOFLOATINGUSER
                        && (objlicenseStatus & ELicenseStatus.BOUNDTOSITE) != ELicenseStatus.BOUNDTOSITE)
                    {
                        // These three values must be read before the branches, since the mode
                        // chooses the branch and the type chooses the message wording and the
                        // machine key.
                        LicenseType = GetLicenseType(objQLicense);
                        LicenseMode = GetLicenseMode(objQLicense);
                        IsCommonLicenseKey = CheckIfIsCommonKey(objQLicense);
                        if (LicenseMode == enumLicenseMode.ServerMode)
                        {
                            // With no server name, the key is only recognised as a network license
                            // and is not confirmed.
                            if (strServerName.Length == 0)
                            {
                                LicenseStatus = enumLicenseStatus.ServerLicense;
                                if (LicenseType == SSApplicationMode.Client)
                                {
                                    LicenseMessage = string.Format("There is a network license on this machine. In order to use the client components of SQL Spreads you need to connect to the SQL Spreads manager", "");
                                }
                                else
                                {
                                    LicenseMessage = string.Format("There is a network license on this machine. In order to use the server components of SQL Spreads you need to connect to the SQL Spreads manager", "");
                                }

                            }
                            else
                            {
                                // Revalidates with the server name as the binding value; success
                                // needs IsValid and no INVALIDSITE bit in the new status.
                                strMessage = objQLicense.ValidateLicenseEx(strLicenseKey, strServerName);
                                objlicenseStatus = (ELicenseStatus)(objQLicense.GetStatus());
                                if (objQLicense.IsValid() && (objlicenseStatus & ELicenseStatus.INVALIDSITE) != ELicenseStatus.INVALIDSITE)
                                {
                                    // Unlike ServerLicense, this status passes IsLicenseValid,
                                    // although the message text is the same as in the unconfirmed
                                    // case.
                                    LicenseStatus = enumLicenseStatus.ConfirmedServerLicense;
                                    if (LicenseType == SSApplicationMode.Client)
                                    {
                                        LicenseMessage = string.Format("There is a network license on this machine. In order to use the client components of SQL Spreads you need to connect to the SQL Spreads manager", "");
                                    }
                                    else
                                    {
                                        LicenseMessage = string.Format("There is a network license on this machine. In order to use the server components of SQL Spreads you need to connect to the SQL Spreads manager", "");
                                    }
                                    
                                }
                                else
                                {
                                    LicenseStatus = enumLicenseStatus.NotValid;
                                    LicenseMessage = "There is no SQL Spreads license for this configuration";
                                    // GetHashCode on an enum hashes its underlying value, which
                                    // for an int-backed enum is the number itself, so the log
                                    // shows the raw status flags.
                                    LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                                }
                            }
                        }
                        else
                        {
                            // A copied-key status leads to revalidation against this computer's
                            // machine key; success needs IsValid and no INVALIDUSER bit.
                            if ((objlicenseStatus & ELicenseStatus.ISCOPIED) == ELicenseStatus.ISCOPIED)
                            {
                                // The machine key includes LicenseType, so the same computer
                                // yields different keys for Client and Server.
                                string strMachineKey = GetMachineKey(LicenseType);


                                strMessage = objQLicense.ValidateLicenseEx(strLicenseKey, strMachineKey);
                                
                                objlicenseStatus = (ELicenseStatus)(objQLicense.GetStatus());
                                if (objQLicense.IsValid() && (objlicenseStatus & ELicenseStatus.INVALIDUSER) != ELicenseStatus.INVALIDUSER)
                                {
                                    if (LicenseType == SSApplicationMode.Client)
                                    {
                                        LicenseStatus = enumLicenseStatus.ValidActivation;
                                        LicenseMessage = string.Format("This client computer is licensed for {0}", "");
                                    }
                                    else
                                    {
                                        LicenseStatus = enumLicenseStatus.ValidActivation;
                                        LicenseMessage = string.Format("This server computer is licensed for {0}", "");
                                    }
                                    
                                }
                                else
                                {
                                    LicenseStatus = enumLicenseStatus.NotValid;
                                    LicenseMessage = "There is no SQL Spreads license for this configuration";
                                    LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                                }
                                
                            }
                            else
                            {
                                string strMachineKey;
                                // When the status carries the local-machine bit and the key is
                                // permanent, it is revalidated against the machine key and checked
                                // against ExpiryDate, and the return below skips the time-bomb and
                                // floating-user tests.
                                if ((objlicenseStatus & ELicenseStatus.BOUNDTOLOCALMACHINE) == ELicenseStatus.BOUNDTOLOCALMACHINE)
                                {
                                    if (objQLicense.LicenseType == ELicenseType.LICENSETYPE_PERMANENT)
                                    {
                                        strMachineKey = GetMachineKey(LicenseType);


                                        strMessage = objQLicense.ValidateLicenseEx(strLicenseKey, strMachineKey);
                                        
                                        objlicenseStatus = (ELicenseStatus)(objQLicense.GetStatus());
                                        if (objQLicense.IsValid() && (objlicenseStatus & ELicenseStatus.INVALIDLOCALMACHINE) != ELicenseStatus.INVALIDLOCALMACHINE)
                                        {
                                            // Compares with local time, so an expiry equal to the
                                            // current moment still counts as licensed.
                                            if (objQLicense.ExpiryDate >= System.DateTime.Now)
                                            {
                                                if (LicenseType == SSApplicationMode.Client)
                                                {
                                                    LicenseStatus = enumLicenseStatus.ValidActivation;
                                                    LicenseMessage = "This client computer is licensed. Licence expires " + objQLicense.ExpiryDate.ToShortDateString() + " " + "";
                                                }
                                                else
                                                {
                                                    LicenseStatus = enumLicenseStatus.ValidActivation;
                                                    LicenseMessage = "This server computer is licensed. Licence expires " + objQLicense.ExpiryDate.ToShortDateString() + " " + "";
                                                }

                                            }
                                            else
                                            {
                                                // ExpiredActivation is not one of the statuses that
                                                // IsLicenseValid accepts.
                                                LicenseStatus = enumLicenseStatus.ExpiredActivation;
                                                LicenseMessage = "The evaluation of SQL Spreads has expired on " + objQLicense.ExpiryDate.ToShortDateString() + ". " ;
                                            }
                                        }
                                        else
                                        {
                                            LicenseStatus = enumLicenseStatus.NotValid;
                                            LicenseMessage = "There is no SQL Spreads license for this configuration";
                                            LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                                        }
                                        return;
                                    }
                                }

                                // The time-bomb and floating-user tests use DaysLeft, and zero or
                                // less means expired. For example, DaysLeft 0 gives
                                // ExpiredEvaluation, while DaysLeft 5 gives ValidEvaluation with
                                // DaysLeft 5 and TotalDays taken from Duration.
                                if ((objlicenseStatus & ELicenseStatus.BOUNDTOTIMEBOMB) == ELicenseStatus.BOUNDTOTIMEBOMB)
                                {
                                    if (objQLicense.DaysLeft <= 0)
                                    {
                                        LicenseStatus = enumLicenseStatus.ExpiredEvaluation;
                                        LicenseMessage = "The evaluation of SQL Spreads has expired.";
                                    }
                                    else
                                    {
                                        LicenseStatus = enumLicenseStatus.ValidEvaluation;
                                        LicenseMessage = string.Format("This evaluation of SQL Spreads will time out in {0} days", objQLicense.DaysLeft);
                                        this.DaysLeft = objQLicense.DaysLeft;
                                        this.TotalDays = objQLicense.Duration;
                                    }

                                }
                                else if ((objlicenseStatus & ELicenseStatus.BOUNDTOFLOATINGUSER) == ELicenseStatus.BOUNDTOFLOATINGUSER)
                                {
                                    if (objQLicense.DaysLeft <= 0)
                                    {
                                        LicenseStatus = enumLicenseStatus.ExpiredSubscription;
                                        // The subscription texts come from the resource file, and
                                        // the active one gets days left and duration as its two
                                        // format arguments.
                                        LicenseMessage = global::BrivaRel.Properties.Resources.SSLicense_License_Msg_SubscriptionExpired;
                                    }
                                    else
                                    {
                                        // An active subscription reports ValidActivation, the same
                                        // status as an activated key, so IsLicenseValid cannot
                                        // tell the two apart.
                                        LicenseStatus = enumLicenseStatus.ValidActivation;
                                        LicenseMessage = String.Format(global::BrivaRel.Properties.Resources.SSLicense_License_Msg_SubscriptionActive, objQLicense.DaysLeft, objQLicense.Duration);
                                        this.DaysLeft = objQLicense.DaysLeft;
                                        this.TotalDays = objQLicense.Duration;
                                    }
                                }
                                else
                                {
                                    // A status that carries none of the time-bomb or floating-user
                                    // bits ends here as NotValid.
                                    LicenseStatus = enumLicenseStatus.NotValid;
                                    LicenseMessage = "There is no SQL Spreads license for this configuration";
                                    LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                                }
                            }
                        }
                    }
                    else
                    {
                        LicenseStatus = enumLicenseStatus.NotValid;
                        LicenseMessage = "There is no SQL Spreads license for this configuration";
                        LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                    }
                }
                else
                {
                    LicenseStatus = enumLicenseStatus.NotValid;
                    LicenseMessage = "There is no SQL Spreads license for this configuration";
                    LogHandler.LogInfo("QlmLicense.GetStatus returned " + objlicenseStatus.GetHashCode().ToString(), "SSLicense.ValidateLicenseKey");
                }
            }
            catch (Exception ex)
            {
                // Resetting to NotValid before rethrowing means a call that throws cannot leave a
                // valid status from an earlier call behind.
                LicenseStatus = enumLicenseStatus.NotValid;
                throw ex;
            }
        }

        /// <summary>
        /// Returns false for ServerLicense, ValidFullVersion, MaxNmbrOfUsersExceeded, NotValid and
        /// every expired status.
        /// </summary>
        public bool IsLicenseValid()
        {
            if (LicenseStatus == enumLicenseStatus.ConfirmedServerLicense
                || LicenseStatus == enumLicenseStatus.ValidActivation
                || LicenseStatus == enumLicenseStatus.ValidEvaluation)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the binding value passed to ValidateLicenseEx. Per-user installs use the computer
        /// name followed by the mode, and other installs use domain/user/mode. Spaces are removed
        /// and the result is encrypted with Common.EncryptString3Des. For example, computer "PC 1"
        /// in Client mode gives "PC1Client" before encryption.
        /// </summary>
        public string GetMachineKey(SSApplicationMode objAppMode)
        {
            string strKeyString = "";
            string strComputerName = System.Environment.MachineName;
            string strDomain = System.Environment.UserDomainName;
            string strUser = System.Environment.UserName;
            string strAppMode = objAppMode.ToString();
            string strMachineKey;

            // Globals.SSAddIn must be set before this runs, since its InstallerType chooses the
            // key format.
            if (Globals.SSAddIn.InstallerType == InstallerType.PerUser)
            {
                strKeyString = strComputerName + strAppMode;
                strKeyString = strKeyString.Replace(" ", "");
            }
            else
            {
                // For example, domain "CORP", user "user1" and Server mode give
                // "CORP/user1/Server".
                strKeyString = strDomain + @"/" + strUser + @"/" + strAppMode;
                strKeyString = strKeyString.Replace(" ", "");
            }

            // The key is tied to the computer or account, so a key validated on one host fails
            // this check on a host where these values differ.
            strMachineKey = Common.EncryptString3Des(strKeyString);
            return strMachineKey;
        }


        #endregion
        #region Private

        /// <summary>
        /// Returns ServerMode when GetFeatures(8) returns 8 or GetFeatures(9) returns 9, and
        /// UserMode for any other pair of values.
        /// </summary>
        private static enumLicenseMode GetLicenseMode(QlmLicense license)
        {
            if (license.GetFeatures(8) == 8 || license.GetFeatures(9) == 9)
            {
                return enumLicenseMode.ServerMode;
            }
            else
            {
                return enumLicenseMode.UserMode;
            }
        }
        /// <summary>
        /// A value of 40 from feature set 0 gives Server. A value of 20, and any unrecognised
        /// value, gives Client.
        /// </summary>
        public static SSApplicationMode GetLicenseType(QlmLicense license)
        {
            int iTemp = license.GetFeatures(0);
            switch (iTemp)
            {
                case 40:
                    return SSApplicationMode.Server;
                      
                case 20:
                    return SSApplicationMode.Client;
      
                default:
                    return SSApplicationMode.Client;
            }
        }
        /// <summary>
        /// Only bit 64 of the feature value matters, so 65 gives true and 1 gives false.
        /// </summary>
        private static Boolean CheckIfIsCommonKey(QlmLicense license)
        {
            if ((license.GetFeatures(64) & 64) == 64)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        /// <summary>
        /// UserMode is 0 and so is the default, which means an instance that was never validated
        /// reports UserMode.
        /// </summary>
        public enum enumLicenseMode
        {
            UserMode = 0,
            ServerMode = 1
        }
        /// <summary>
        /// The numeric values are explicit, and NotValid is 0, matching the constructor's default.
        /// </summary>
        public enum enumLicenseStatus
        {
            NotValid = 0,
            ValidEvaluation = 1,
            ExpiredEvaluation = 2,
            ValidActivation = 3,
            ExpiredActivation = 4,
            ValidFullVersion = 5,
            MaxNmbrOfUsersExceeded = 6,
            ServerLicense = 7,
            ConfirmedServerLicense = 8,
            ExpiredSubscription = 9
        }
        #endregion
    }
}
