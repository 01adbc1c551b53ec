using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Message to signal whether the user has accepted the privacy policy or not.
	/// </summary>
	public class PrivacyPolicyApprovalChangedMessage : BaseMessage
	{
		bool _collectingDataIsAllowed;
		public bool CollectingDataIsAllowed
		{
			get { return _collectingDataIsAllowed; }
		}

		/// <summary>
		/// The value is fixed at construction and the property has no setter, so receivers see a
		/// snapshot.
		/// </summary>
		public PrivacyPolicyApprovalChangedMessage(object sender, bool collectingDataIsAllowed) : base(sender)
		{
			_collectingDataIsAllowed = collectingDataIsAllowed;
		}
	}
}
