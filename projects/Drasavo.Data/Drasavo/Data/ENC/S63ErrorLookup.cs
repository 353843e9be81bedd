/*
 * Maps each S63ErrorCode to a user-facing message. The static table covers Unknown, NoError and
 * SSE01 to SSE27 and is built once for the type. Message looks up the code, passes the text
 * through string.Format with any parameters the caller supplies, and falls back to the raw text
 * when formatting fails.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.ENC
{
	public static class S63ErrorLookup
	{
		/// <summary>
		/// None of these texts contain a {n} placeholder, so the parameters leave them unchanged. A
		/// code missing from the table makes Message throw KeyNotFoundException, because only
		/// FormatException is caught.
		/// </summary>
		static Dictionary<S63ErrorCode, string> messages = new Dictionary<S63ErrorCode, string>
		{
			{ S63ErrorCode.Unknown, "UnKnown" },
			{ S63ErrorCode.NoError, "No error" },
			{ S63ErrorCode.SSE01, "Self Signed Key is invalid." },
			{ S63ErrorCode.SSE02, "Format of Self Signed Key file is incorrect." },
			{ S63ErrorCode.SSE03, "SA Signed Data Server Certificate is invalid." },
			{ S63ErrorCode.SSE04, "Format of SA Signed Data Server Certificate is incorrect." },
			{ S63ErrorCode.SSE05, "SA Digital Certificate (X509) file is not available. A valid certificate can be obtained from the IHO website or your data supplier." },
			{ S63ErrorCode.SSE06, "The SA Signed Data Server Certificate is invalid. The SA may have issued a new public key or the ENC may originate from another service. A new SA public key can be obtained from the IHO website or from your data supplier." },
			{ S63ErrorCode.SSE07, "SA signed DS Certificate file is not available. A valid certificate can be obtained from the IHO website or your data supplier." },
			{ S63ErrorCode.SSE08, "SA Digital Certificate (X509) file incorrect format. A valid certificate can be obtained from the IHO website or your data supplier." },
			{ S63ErrorCode.SSE09, "ENC Signature is invalid." },
			{ S63ErrorCode.SSE10, "Permits not available for this Data Server. Contact your data supplier to obtain the correct permits." },
			{ S63ErrorCode.SSE11, "Cell Permit file not found. Load the permit file provided by the data supplier." },
			{ S63ErrorCode.SSE12, "Cell Permit format is incorrect. Contact your data supplier and obtain a new permit file." },
			{ S63ErrorCode.SSE13, "Cell Permit is invalid (checksum is incorrect). Contact your data supplier and obtain a new permit file." },
			{ S63ErrorCode.SSE14, "Incorrect system date, check that the computer clock (if accessible) is set correctly or contact your system supplier." },
			{ S63ErrorCode.SSE15, "Subscription service has expired. Please contact your data supplier to renew the subscription licence." },
			{ S63ErrorCode.SSE16, "ENC CRC value is incorrect. Contact your data supplier as ENC(s) may be corrupted or missing data." },
			{ S63ErrorCode.SSE17, "Userpermit is invalid (checksum is incorrect). Check that the correct hardware device is being used or contact your system supplier to obtain a valid userpermit." },
			{ S63ErrorCode.SSE18, "Hardware ID is incorrect format." },
			{ S63ErrorCode.SSE19, "Permits are not valid for this system. Contact your data supplier to obtain the correct permits." },
			{ S63ErrorCode.SSE20, "Subscription service will expire in less than 30 days. Please contact your data supplier to renew the subscription licence" },
			{ S63ErrorCode.SSE21, "Decryption failed no valid cell permit found. Permits may be for another system or new permits may be required, please contact your supplier to obtain a new licence" },
			{ S63ErrorCode.SSE22, "SA Digital Certificate (X509) has expired. A new SA public key can be obtained from the IHO website or from your data supplier." },
			{ S63ErrorCode.SSE23, "Non sequential update, previous update(s) missing try reloading from the base media. If the problem persists contact your data supplier." },
			{ S63ErrorCode.SSE24, "ENC Signature format incorrect, contact your data supplier." },
			{ S63ErrorCode.SSE25, "The ENC permit for this cell has expired. This cell may be out of date and MUST NOT be used for NAVIGATION." },
			{ S63ErrorCode.SSE26, "This ENC is not authenticated by the IHO acting as the Scheme Administrator." },
			{ S63ErrorCode.SSE27, "ENC is not up to date. A New Edition, Re-issue or Update for this cell is missing and therefore MUST NOT be used for Primary NAVIGATION." }
		};

		/// <summary>
		/// Calling with no parameters passes an empty array.
		/// </summary>
		public static string Message(S63ErrorCode code, params object[] parameters)
		{
			try
			{
				// Format throws FormatException when the text has a placeholder index beyond the
				// parameters given or an unbalanced brace, and that case falls through to the
				// unformatted text.
				return string.Format(messages[code], parameters);
			}
			catch (FormatException) { }
			// Reached only after a FormatException; returns the message with any placeholders left
			// as written.
			return messages[code];
		}
	}
}
