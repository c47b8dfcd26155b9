using System.Security.Cryptography;
using System.Text;
using Telrotec.MvvmCross.Plugins.PushNotification.Helpers;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    /// <summary>
    /// A helper class for hashing a string using the SHA1 algorithm.
    /// </summary>
    public class Hash : IHash
    {
        public Hash()
        {
        }

        /// <summary>
        /// Compute the SHA1 hash of an original string.
        /// </summary>
        /// <returns>The SHA1 hashed output as a lowercase hex string.</returns>
        /// <param name="originalString">The string to be hashed using SHA1.</param>
        public string Sha1String(string originalString) {
            SHA1 sha = SHA1.Create();
            // Null input throws ArgumentNullException from GetBytes.
            byte[] hashData = sha.ComputeHash(Encoding.Default.GetBytes(originalString));
			var returnValue = new StringBuilder();

			foreach (var b in hashData)
			{
				// Each of the 20 hash bytes becomes two hex digits, 40 characters in all; 0xAB
				// gives "AB", lowered to "ab" at the end.
				returnValue.Append(b.ToString("X2"));
			}

			return returnValue.ToString().ToLower();
		}
	}
}
