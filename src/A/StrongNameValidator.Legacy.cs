/*
 * Checks the running assembly's public key token against expected base64 text, then verifies the
 * assembly file's strong-name signature through the mscoree export, turning any failure into one
 * exception named after the assembly.
 */
namespace A
{
	internal partial class StrongNameValidator
	{
		/// <summary>
		/// The legacy path of Verify: the same public key token check as ClrHostVerifier.Verify,
		/// then the assembly file is verified through the mscoree export
		/// StrongNameSignatureVerificationEx. Any failure ends in one exception.
		/// </summary>
		private static void VerifyWithLegacyApi(string expectedToken)
		{
			global::System.Exception ex = null;
			// flag starts false, so anything thrown before it is set leads to the final exception.
			bool flag = false;
			try
			{
				if (expectedToken != null && expectedToken.Length > IntegerConstants.Get(98077))
				{
					byte[] array = global::System.Convert.FromBase64String(expectedToken);
					byte[] publicKeyToken = global::System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
					// The start and stride come from the table, so not every byte need be
					// compared. A shorter assembly token makes indexing throw, and that is caught
					// like a mismatch.
					for (int i = IntegerConstants.Get(98081); i < array.Length; i += IntegerConstants.Get(98085))
					{
						if (array[i] != publicKeyToken[i])
						{
							throw new global::System.Exception("Public Key mistmatch");
						}
					}
				}
				string location = global::System.Reflection.Assembly.GetExecutingAssembly().Location;
				// An empty Location leaves no file to verify, so flag comes from a table constant.
				if (location == null || location.Length == 0)
				{
					flag = IntegerConstants.Get(98089) != 0;
				}
				else
				{
					bool wasVerified = false;
					// Only the return value decides the outcome. wasVerified is not read
					// afterwards.
					flag = StrongNameSignatureVerificationEx(location, true, ref wasVerified);
					if (!flag)
					{
						throw new global::System.Exception("Verification via legacy API failed.");
					}
				}
			}
			catch (global::System.Exception ex2)
			{
				ex = ex2;
			}
			if (!flag)
			{
				string text = "Strong name validation for the assembly '" + global::System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
				if (ex != null)
				{
					text += ex.Message;
				}
				throw new global::System.Exception(text);
			}
		}
	}
}
