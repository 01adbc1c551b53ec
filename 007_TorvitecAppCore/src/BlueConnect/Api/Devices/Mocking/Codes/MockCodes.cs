/*
 * Fixed code strings for simulated devices. Each value starts with "mock:" and continues with
 * colon-separated segments: a device segment and then one or more further segments. Every value is
 * distinct.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes
{
	public static class MockCodes
	{
		/// <summary>
		/// The three SupraMatic best-case codes differ only in their device segment: supramatic,
		/// supramatic4v2 and supramatic4Renesas.
		/// </summary>
		public const string BestCaseSupraMatic4 = "mock:supramatic:bestcase";
		public const string BestCaseSupraMatic4V2 = "mock:supramatic4v2:bestcase";
		public const string BestCaseSupraMatic4V2Renesas = "mock:supramatic4Renesas:bestcase";
		public const string BestCaseSilentdrive2 = "mock:silentdrive2:bestcase";
		public const string BestCaseRollMatic2 = "mock:rollmatic2:bestcase";
		public const string BestCaseHETS24BLE = "mock:weltario:bestcase";
		public const string BestCaseWA500FU = "mock:wa500fu:bestcase";
		/// <summary>
		/// These codes reuse the device segments of the group above, with neverconnecting as the
		/// second segment.
		/// </summary>
		public const string NeverConnectingHETS24BLE = "mock:weltario:neverconnecting";
		public const string NeverConnectingSupraMatic4 = "mock:supramatic:neverconnecting";
		public const string NeverConnectingSupraMatic4V2 = "mock:supramatic4v2:neverconnecting";
		public const string NeverConnectingSilentDrive2 = "mock:silentdrive2:neverconnecting";
		public const string NeverConnectingRollMatic2 = "mock:rollmatic2:neverconnecting";
		public const string NeverConnectingWA500FU = "mock:wa500fu:neverconnecting";
		public const string RarelyConnectingHETS24BLE = "mock:weltario:rarelyconnecting";
		public const string RarelyConnectingSupraMatic4 = "mock:supramatic:rarelyconnecting";
		public const string RarelyConnectingWA500FU = "mock:wa500fu:rarelyconnecting";
		public const string RarelyConnectingSupraMatic4V2 = "mock:supramatic4v2:rarelyconnecting";
		public const string RarelyConnectingSilentDrive2 = "mock:silentdrive2:rarelyconnecting";
		public const string RarelyConnectingRollMatic2 = "mock:rollmatic2:rarelyconnecting";
		/// <summary>
		/// From here the wa500fu codes carry extra segments, and most of them end in teached or
		/// unteached.
		/// </summary>
		public const string TeachedBestCaseWA500FU = "mock:wa500fu:bestcase:teached";
		public const string FailsLearningTripWA500FU = "mock:wa500fu:failsLearningTrip";
		public const string DisconnectingWA500FU = "mock:wa500fu:disconnecting:unteached";
		public const string TeachedDisconnectingWA500FU = "mock:wa500fu:disconnecting:teached";
		public const string FailsRetrievingErrorsOnceWA500FU = "mock:wa500fu:failsRetrievingErrors:teached";
		public const string FutureReleaseWA500FU = "mock:wa500fu:futureRelease:teached";
		public const string TeachedFailsLearningTripWA500FU = "mock:wa500fu:failsLearningTrip:teached";
		public const string Release00BUWA500FU = "mock:wa500fu:00.bu:teached";
		/// <summary>
		/// Here control545 comes before the wa500fu segment, so bestcase sits in the fourth
		/// position.
		/// </summary>
		public const string BestCaseControl545WA500FU = "mock:control545:wa500fu:bestcase";

	}
}
