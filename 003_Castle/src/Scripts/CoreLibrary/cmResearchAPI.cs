/*
 * Builds the parameter strings for an authentication request and a session request, and can return
 * either one as ASCII bytes. The authentication string carries the password as a lowercase
 * hexadecimal SHA-256 digest rather than as plain text. ASCII encoding is used both for the hash
 * input and for the final strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Castle
{
	public class cmResearchAPI {
		public cmResearchAPI() {
		}

		public static string hashPassword(string password) {
			SHA256   sha = new SHA256Managed();
			// SHA-256 always yields 32 bytes, so the loop below produces a 64-character string.
			byte [] hash = sha.ComputeHash(GetBytes(password));

			string returnStr = string.Empty;
			for ( int i = 0; i < hash.Length; ++i ) {
				// The "X" format drops a leading zero, so a byte of 10 gives "A", then "a", and
				// the padding below turns it into "0a". This keeps every byte at two characters.
				string tempStr = hash[i].ToString("X").ToLower();
				if ( tempStr.Length < 2 ) {
					returnStr += "0" + tempStr;
				} else {
		            returnStr += tempStr;
				}
	        }
			return returnStr;
		}

		public static string getAuthenticationParamStr(string userName, string password, string database) {
			// Values are concatenated in this fixed key order, and only the password passes
			// through the hash.
			return "database=" + database + "&loginName=" + userName + "&password=" + hashPassword(password);
		}

		public static byte [] getAuthenticationParam(string userName, string password, string database) {
			return GetBytes(cmResearchAPI.getAuthenticationParamStr(userName, password, database));
		}

		public static string getSessionParamStr(string applicationID, string userName, string database) {
			return "applicationID=" + applicationID + "&login=" + userName + "&database=" + database;
		}

		public static byte [] getSessionParam(string applicationID, string userName, string database) {
			return GetBytes(cmResearchAPI.getSessionParamStr(applicationID,userName,database));
		}

		public static byte[] GetBytes(string str) {
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte [] bytes = encoding.GetBytes(str);
			return bytes;
		}
	}
}
