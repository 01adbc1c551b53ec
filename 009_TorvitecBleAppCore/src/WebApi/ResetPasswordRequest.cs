using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.WebApi
{
	/// <summary>
	/// Represents a requrest to reset your password.
	/// </summary>
	public class ResetPasswordRequest
	{
		/// <summary>
		/// Gets or sets the email address which was connected to the user.
		/// </summary>
		[JsonPropertyName("email")]
		public string Email { get; set; }

        /// <summary>
        /// Gets or sets a value if the user logged in via mobile.
        /// </summary>
        [JsonPropertyName("mobilenumber")]
        public bool UseMobilenumber { get; set; }
    }
}
