using System;
using System.Security.Cryptography;
using System.Text;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class PasswordAuthorizationService : IPasswordAuthorizationService
	{
		/// <summary>
		/// This literal indicates the password the user must enter in order to get the permission to activate editing mode.
		/// Please, do not change the literal. Only the HashedServicePassword and Salt are sufficient for test the 
		/// password security.
		/// </summary>
		private const string HashedServicePassword =
			"041e833507dc5eb294446566f85c63884a53f27f6f0b06b045f4c387c0a13099";

		private const string Salt = "f1a9a9c3939854afdf40c635907e65082d5eec65b04e433e96c77b318b17a162";

		public Role TryGrantServiceRole(string password)
		{
			// The argument must match the stored hex text exactly. The comparison is ordinal, so
			// case counts, and HashWithSalt produces lowercase.
			if (password != null && password.Equals(HashedServicePassword, StringComparison.Ordinal))
			{
				// Entered password hash equals with stored password
				return Role.Service;
			}

			// A null or non-matching value ends in this exception instead of a returned role.
			throw new WrongPasswordException();
		}

		public string HashWithSalt(string input)
		{
			// The salt is appended after the input and the result is encoded as UTF-8.
			var saltedPasswordBytes = Encoding.UTF8.GetBytes(input + Salt);
			var output = new StringBuilder();

			using (var hmacsha256 = new SHA256Managed())
			{
				// SHA-256 yields 32 bytes. Each is written as two lowercase hex digits, giving 64
				// characters.
				foreach (byte b in hmacsha256.ComputeHash(saltedPasswordBytes))
				{
					output.Append(b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
				}

				return output.ToString();
			}
		}
	}
}
