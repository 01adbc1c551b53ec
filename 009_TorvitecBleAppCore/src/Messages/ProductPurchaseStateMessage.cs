using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
	/// <summary>
	/// Provide informations about the state of a purchase process.
	/// </summary>
	public class ProductPurchaseStateMessage : BaseMessage
	{
		/// <summary>
		/// The current state of the transaction.
		/// </summary>
		public PurchaseState PurchaseState { get; }


		/// <summary>
		/// The state is stored as passed; any PurchaseState value is accepted without checks.
		/// </summary>
		public ProductPurchaseStateMessage(object sender, PurchaseState purchaseState) : base(sender)
		{
			this.PurchaseState = purchaseState;
		}
	}
}
