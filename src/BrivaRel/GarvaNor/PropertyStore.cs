/*
 * Holds the product's fixed configuration values and the string encryption helpers that use them.
 * PropertiesStore's static constructor replaces every field initializer and assembles the main AES
 * key and IV from several pieces; the document-settings encrypt and decrypt fields are then copied
 * from those two. Common exposes named constants and wraps Triple DES (ECB) and AES (CBC)
 * encryption, passing the matching PropertiesStore fields, so the first use of any Common wrapper
 * runs that constructor.
 */
using System;
using System.Linq;
using System.Text;

namespace BrivaRel.GarvaNor
{
	/// <summary>
	/// Every field here is readonly yet reassigned in the static constructor, which the language
	/// allows only there; readers never see the initializer values, because the constructor
	/// finishes before the first field access.
	/// </summary>
	public static class PropertiesStore
    {
		// qlm 
		public static readonly string QLM_LicenseServerURL = "";
		public static readonly string QLM_CommunicationKey = "";
		public static readonly string QLM_PublicKey = "";
		public static readonly string QLM_ProductID_Classic = "";
		public static readonly string QLM_ProductGuid_Classic = "";
		public static readonly string QLM_ProductID_Tiered = "";
		public static readonly string QLM_ProductGuid_Tiered = "";
		public static readonly string QLM_V4_EncryptionKey = "";

		// libraries
		public static readonly string Keen_API_Key = "";
		public static readonly string Keen_Project_ID = "";
		public static readonly string EncryptionKey_TrippleDES = "";
		public static readonly string EncryptionKey_TrippleDES_NoMD5 = "";
		public static readonly string EncryptionKeyBase64_AES = "<AES_KEY_BASE64>";
		public static readonly string InitializationVectorBase64_AES = "<AES_IV_BASE64>";
		public static readonly string EncryptionKeyBase64_DocumentSettingsEncrypt_AES = "<AES_KEY_BASE64>";
		public static readonly string InitializationVectorBase64_DocumentSettingsEncrypt_AES = "<AES_IV_BASE64>";
		public static readonly string EncryptionKeyBase64_DocumentSettingsDecrypt_AES = "<AES_KEY_BASE64>";
		public static readonly string InitializationVectorBase64_DocumentSettingsDecrypt_AES = "<AES_IV_BASE64>";

		public static readonly string SendGrid_API_Key = "";

		/// <summary>
		/// Order matters: the AES key and IV must be assembled before the document-settings fields
		/// copy them, so document-settings encryption and decryption end up with the same key and
		/// IV as the general AES helpers.
		/// </summary>
		static PropertiesStore()
		{
			QLM_LicenseServerURL = "https://license.example/API/ApplicationServices/WebService.asmx";
			QLM_CommunicationKey = "<QLM_COMMUNICATION_KEY>";
			QLM_PublicKey = "<QLM_PUBLIC_KEY>";
			QLM_ProductID_Classic = "<QLM_PRODUCT_ID_CLASSIC>";
			QLM_ProductGuid_Classic = "<QLM_PRODUCT_GUID_CLASSIC>";
			QLM_ProductID_Tiered = "<QLM_PRODUCT_ID_TIERED>";
			QLM_ProductGuid_Tiered = "<QLM_PRODUCT_GUID_TIERED>";
			QLM_V4_EncryptionKey = "<QLM_V4_ENCRYPTION_KEY>";

			Keen_API_Key = "<KEEN_API_KEY>";
			Keen_Project_ID = "<KEEN_PROJECT_ID>";
			EncryptionKey_TrippleDES = "<TRIPLEDES_KEY>";
			EncryptionKey_TrippleDES_NoMD5 = "<TRIPLEDES_KEY_NO_MD5>";

			// The key is four pieces joined in order: the first reversed, the second with every
			// '.' turned into '+', the third built from a char array, the fourth with letter case
			// swapped. The joined text must decode as Base64 to 16, 24 or 32 bytes, or setting
			// Aes.Key later throws.
			var firstPart = Reverse(FirstPart());
			var secondPart = SecondPart().Replace(".", "+");
			var thirdPart = new string(ThirdPart());
			var fourthPart = FourthPart("<AES_KEY_PART_4>");
			EncryptionKeyBase64_AES = firstPart + secondPart + thirdPart + fourthPart;

			// The PartOne bytes are read as UTF-8 text to form the start of the IV string.
			var firstPartIV = System.Text.Encoding.UTF8.GetString(PartOne());
			var restIV = Part2();
			// Joins elements 1, 3, 4, 5, 6, 7, 8 and then 2 of Part2's array, in that order; the
			// array needs at least 9 entries or this throws IndexOutOfRangeException.
			var secondPartIV = restIV[1] + restIV[3] + restIV[4] + restIV[5] + restIV[6] + restIV[7] + restIV[8] + restIV[2];
			// The last piece is Base64-decoded and read as UTF-8 text before being appended.
			var lastPartIV = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String("UExBQ0VIT0xERVI="));
			InitializationVectorBase64_AES = firstPartIV + secondPartIV + lastPartIV;

			EncryptionKeyBase64_DocumentSettingsEncrypt_AES = EncryptionKeyBase64_AES;
			InitializationVectorBase64_DocumentSettingsEncrypt_AES = InitializationVectorBase64_AES;

			EncryptionKeyBase64_DocumentSettingsDecrypt_AES = EncryptionKeyBase64_AES;
			InitializationVectorBase64_DocumentSettingsDecrypt_AES = InitializationVectorBase64_AES;
		}

		/// <summary>
		/// The constructor reverses this value before using it.
		/// </summary>
		private static string FirstPart()
		{
			string s = "<AES_KEY_PART_1>";
			return s;
		}
		private static string SecondPart()
		{
			string s = "<AES_KEY_PART_2>";
			return s;
		}
		private static char[] ThirdPart()
		{
			char[] c = new char[] { 'K', 'E', 'Y', '_', 'P', 'A', 'R', 'T', '_', '3' };
			return c;
		}
		/// <summary>
		/// Swaps the case of each letter and keeps every other character, so "aB1" becomes "Ab1".
		/// </summary>
		private static string FourthPart(string input)
		{
			string c = input;
			string transformedString = new string(
				c.ToArray().Select(ch => !char.IsLetter(ch) ? ch :
				(char.IsUpper(ch) ? char.ToLower(ch) : char.ToUpper(ch))).ToArray()
			);
			return transformedString;
		}
		private static byte[] PartOne()
		{
			byte[] iv = new byte[] { 0x49, 0x56, 0x5F, 0x31 };
			return iv;
		}

		private static string[] Part2()
		{
			// The constructor picks entries by index, so inserting or removing an entry before
			// index 9 changes the assembled IV.
			string[] words = new string[]
			{
				"<IV_PART_00>",
				"<IV_PART_01>",
				"<IV_PART_02>",
				"<IV_PART_03>",
				"<IV_PART_04>",
				"<IV_PART_05>",
				"<QLM_PRODUCT_ID_TIERED>",
				"<IV_PART_07>",
				"<IV_PART_08>",
				"<IV_PART_09>",
				"<IV_PART_10>",
				"<IV_PART_11>",
				"<IV_PART_12>",
				"<IV_PART_13>",
				"<IV_PART_14>",
				"<IV_PART_15>"
			};

			return words;
		}
		/// <summary>
		/// Reverses by UTF-16 code unit, so "abc" gives "cba".
		/// </summary>
		private static string Reverse(string s)
		{
			char[] charArray = s.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}
	}

	/// <summary>
	/// Gathers fixed marker strings and the wrappers that choose which key field each encryption
	/// call uses.
	/// </summary>
	public class Common
	{
		public static string SSHiddenWorksheetName
		{
			get { return "sp_BrivaRel"; }
		}
		public static string PostSaveSQLQueryName
		{
			get { return "!!@@PostSaveSQL@@!!"; }
		}

		public static string CredentialManagerTag
		{
			get { return "BrivaRelCredentialManagerUsers"; }
		}
		public static string CredentialManagerUserSeparator
		{
			get { return "^"; }
		}
		public static string strSQLParameterStart
		{
			get { return "@Param"; }
		}
		public static string strSQLColCurrentValueParameter
		{
			get { return "@ColCurrentValue"; }
		}
		public static string strSQLCommandStart
		{
			get { return "@"; }
		}
		public static string strSQLOutputIndentityParameter
		{
			get { return "@OutputIdentity"; }
		}
		public static string strSQLRangePositionAndTableForLoop
		{
			get { return "@BrivaRelRangePositionAndTable"; }
		}
		public static string strSQLRangeTablesAndTableForLoop
		{
			get { return "@BrivaRelRangeTables"; }
		}
		public static string strForExternalKeyFormating
		{
			get { return "\""; }
		}
		public static string strErrorInnerMsgSeperator
		{
			get { return "Column Value: \""; }
		}
		public static string strWarningPopulateIdentityColumn
		{
			get { return "The identity values of the inserted rows could not be read back from the database."; }
		}
		// Application.Evaluate returns an error value as its number: #N/A (xlErrNA) and #NAME? (xlErrName).
		public static string INPUT_RANGE_NA
		{
			get { return "-2146826246"; }
		}
		public static string NAMED_RANGE_NAME_ERROR
		{
			get { return "-2146826259"; }
		}
		public static string UNABLE_TO_DETERMINE_DATA_LOCATION
		{
			get { return "Unable to determine the location of the data in the workbook."; }
		}
		public static string GetWidnowsUserNameWithDomain()
		{
			return Environment.UserDomainName + "\\" + Environment.UserName;
		}
		/// <summary>
		/// Pairs with DecryptString3Des, which reads the same key field.
		/// </summary>
		public static string EncryptString3Des(string Message)
		{
			return EncryptStringTripleDES(Message, PropertiesStore.EncryptionKey_TrippleDES_NoMD5);
		}
		public static string EncryptStringAES(string Message)
		{
			return EncryptStringAES(Message, PropertiesStore.EncryptionKeyBase64_AES, PropertiesStore.InitializationVectorBase64_AES);
		}
		/// <summary>
		/// The DocumentSettingsEncrypt fields are set equal to the general AES key, so
		/// DecryptStringAES can also read this output.
		/// </summary>
		public static string EncryptDocumentSettingsAES(string Message)
		{
			return EncryptStringAES(Message, PropertiesStore.EncryptionKeyBase64_DocumentSettingsEncrypt_AES, PropertiesStore.InitializationVectorBase64_DocumentSettingsEncrypt_AES);
		}

		/// <summary>
		/// The passphrase is Base64-decoded straight into the key, so it must decode to 16 or 24
		/// bytes. PKCS7 always adds 1 to 8 bytes of padding, so a 10-byte message encrypts to 16
		/// bytes.
		/// </summary>
		private static string EncryptStringTripleDES(string Message, string Passphrase)
		{
			System.Text.UTF8Encoding objUtf8Encoding = new System.Text.UTF8Encoding();
			byte[] results;

			byte[] key = System.Convert.FromBase64String(Passphrase);

			System.Security.Cryptography.TripleDESCryptoServiceProvider m_objCryptoService = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

			m_objCryptoService.Key = key;
			m_objCryptoService.Mode = System.Security.Cryptography.CipherMode.ECB;
			m_objCryptoService.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

			byte[] byteDataToSalt = objUtf8Encoding.GetBytes(Message);

			// The finally clears the key from the provider even when TransformFinalBlock throws;
			// the exception still reaches the caller, unlike in DecryptStringTripleDES.
			try
			{
				results = m_objCryptoService.CreateEncryptor().TransformFinalBlock(byteDataToSalt, 0, byteDataToSalt.Length);
			}
			finally
			{
				// Clear the TripleDes service of any sensitive information
				m_objCryptoService.Clear();
			}

			// Return the encrypted string as base64 string
			return System.Convert.ToBase64String(results);
		}
		/// <summary>
		/// Output is a freshly generated 16-byte IV followed by the CBC ciphertext, all
		/// Base64-encoded. DecryptStringAES relies on this layout and reads the first block back as
		/// the IV. Because each call draws a new IV, encrypting the same text twice gives different
		/// results.
		/// </summary>
		private static string EncryptStringAES(string plainText, string KeyStringBase64, string InitializationVectorBase64)
		{
			byte[] results;

			using (var rijAlg = new System.Security.Cryptography.AesCryptoServiceProvider())
			{
				rijAlg.Key = Convert.FromBase64String(KeyStringBase64);
				rijAlg.GenerateIV();

				rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
				rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

				var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

				using (var msEncrypt = new System.IO.MemoryStream())
				{
					msEncrypt.Write(rijAlg.IV, 0, rijAlg.IV.Length);
					using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
					{
						using (var swEncrypt = new System.IO.StreamWriter(csEncrypt))
						{
							// StreamWriter's default encoding is UTF-8 without a byte order mark.
							swEncrypt.Write(plainText);
							swEncrypt.Flush();
						}

						csEncrypt.Flush();
					}
					// ToArray still works on a closed MemoryStream, and by now the final padded
					// block has been written.
					results = msEncrypt.ToArray();
				}
			}

			// Return the encrypted string as base64 string
			return Convert.ToBase64String(results);
		}

		public static string DecryptString3Des(string Message)
		{
			return DecryptStringTripleDES(Message, PropertiesStore.EncryptionKey_TrippleDES_NoMD5);
		}
		/// <summary>
		/// Any exception, from bad Base64 to a wrong key or bad padding, returns false with result
		/// left null. A wrong key can still decrypt to garbage without failing the padding check,
		/// so true does not prove the text is correct.
		/// </summary>
		public static bool TryDecryptStringAES(string Message, out string result)
		{
			result = null;
			try
			{
				result = DecryptStringAES(Message, PropertiesStore.EncryptionKeyBase64_AES, PropertiesStore.InitializationVectorBase64_AES);
				return true;
			}
			catch
			{
				return false;
			}
		}
		public static string DecryptStringAES(string Message)
		{
			return DecryptStringAES(Message, PropertiesStore.EncryptionKeyBase64_AES, PropertiesStore.InitializationVectorBase64_AES);
		}

		public static string DecryptDocumentSettingsAES(string Message)
		{
			return DecryptStringAES(Message, PropertiesStore.EncryptionKeyBase64_DocumentSettingsDecrypt_AES, PropertiesStore.InitializationVectorBase64_DocumentSettingsDecrypt_AES);
		}

		/// <summary>
		/// Expects input in EncryptStringAES's layout: the first BlockSize/8 bytes (16 for AES) are
		/// the IV and the rest is ciphertext. Input shorter than 16 bytes makes BlockCopy or the
		/// array allocation throw.
		/// </summary>
		private static string DecryptStringAES(string EncryptedString, string KeyStringBase64, string InitializationVectorBase64)
		{
			string results = null;

			var cipherText = System.Convert.FromBase64String(EncryptedString);

			using (var rijAlg = new System.Security.Cryptography.AesCryptoServiceProvider())
			{
				rijAlg.Key = Convert.FromBase64String(KeyStringBase64);
				var ivLength = rijAlg.BlockSize / 8;
				var iv = new byte[ivLength];
				Buffer.BlockCopy(cipherText, 0, iv, 0, ivLength);
				rijAlg.IV = iv;

				rijAlg.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
				rijAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

				//Get an array from the encrypted string trimming the IV from before
				var cipherTextArray = new byte[cipherText.Length - rijAlg.IV.Length];
				Buffer.BlockCopy(cipherText, rijAlg.IV.Length, cipherTextArray, 0, cipherText.Length - rijAlg.IV.Length);

				using (var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV))
				{
					using (var msEncrypt = new System.IO.MemoryStream(cipherTextArray))
					{
						using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
						{
							// StreamReader defaults to UTF-8, matching the writer in
							// EncryptStringAES.
							using (var swEncrypt = new System.IO.StreamReader(csEncrypt))
							{
								results = swEncrypt.ReadToEnd();
							}
						}
					}
				}
			}

			// Return the decrypted string
			return results;
		}
		/// <summary>
		/// Unlike the encrypt path, every failure returns an empty string, from bad Base64 in
		/// either argument to a wrong key or bad padding. An encrypted empty message also decrypts
		/// to an empty string.
		/// </summary>
		public static string DecryptStringTripleDES(string Message, string Passphrase)
		{
			byte[] results;

			System.Text.UTF8Encoding objUtf8Encoding = new System.Text.UTF8Encoding();

			System.Security.Cryptography.TripleDESCryptoServiceProvider m_objCryptoService = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

			try
			{
				byte[] key = System.Convert.FromBase64String(Passphrase);

				m_objCryptoService.Key = key;
				m_objCryptoService.Mode = System.Security.Cryptography.CipherMode.ECB;
				m_objCryptoService.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

				byte[] byteDataToConfirm = System.Convert.FromBase64String(Message);
				results = m_objCryptoService.CreateDecryptor().TransformFinalBlock(byteDataToConfirm, 0, byteDataToConfirm.Length);
				return objUtf8Encoding.GetString(results);
			}
			catch
			{
				return "";
			}
			finally
			{
				// Clear the TripleDes service of any sensitive information
				m_objCryptoService.Clear();
			}
		}
	}
}
