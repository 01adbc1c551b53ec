using System;
using System.Text.Json.Serialization;

using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;

using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.App.Core.DiagnosticModels
{
	/// <summary>
	/// List row for a device error. Unless explicit texts are given, the main text comes from the
	/// looked-up error for the main and sub group.
	/// </summary>
	[JsonDerivedType(typeof(DiagnosticsServiceErrorDataItemModel), nameof(DiagnosticsServiceErrorDataItemModel))]
	public class DiagnosticsServiceErrorDataItemModel : BaseDiagnosticsDataItemModel
	{
		private DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;
		private DeviceError _error;

		private string _mainText;
		private string _discriptionText;

        /// <summary>
        /// Set only when an explicit empty description is passed. The row then shows no timestamp.
        /// </summary>
        private bool _missingDiscriptionText = false;

        //Error Data
        public byte MainErrorGroup { get; set; }

		public byte SubErrorGroup { get; set; }

        // Timestamp if available
        public DateTime TimeStamp { get; set; }

		// JsonConstructor for Serializer
		[JsonConstructor]
		public DiagnosticsServiceErrorDataItemModel(byte mainErrorGroup, byte subErrorGroup, DateTime timestamp)
			: base(DiagnosticsDataType.Errors)
		{
			SubErrorGroup = subErrorGroup;
			MainErrorGroup = mainErrorGroup;
			TimeStamp = timestamp;

			// MainText & DiscriptionText
			_error = DiagnosticDataServiceErrorMessageManager.SharedSupraMaticErrorMessageManager.GetSupraMatic4ErrorFromErrorCodes(mainErrorGroup, subErrorGroup);

			// Note: Definition of DiagnosticsDataRepresentationType -> Icon printed directly within TableView
			_diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.Error;
		}

        // Constructor as substitution for raw record derived from DeviceApi
        public DiagnosticsServiceErrorDataItemModel(IServiceErrorData serviceErrorData)
			: base(DiagnosticsDataType.Errors)
		{
			// Transfer Service Data
			SubErrorGroup = serviceErrorData.SubGroup;
			MainErrorGroup = serviceErrorData.MainGroup;
			TimeStamp = serviceErrorData.Timestamp;

			// MainText & DiscriptionText
			_error = DiagnosticDataServiceErrorMessageManager.SharedSupraMaticErrorMessageManager.GetSupraMatic4ErrorFromErrorCodes(serviceErrorData.MainGroup, serviceErrorData.SubGroup);

			// Note: Definition of DiagnosticsDataRepresentationType -> Icon printed directly within TableView
			_diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.Error;
		}

		// Constructor for dynamic creation of Diagnostics Data Items
		public DiagnosticsServiceErrorDataItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType)
		: base(DiagnosticsDataType.Errors)
		{
			// Only the main text is checked here, because an empty description is allowed and
			// means no timestamp is shown.
			Guard.NotEmpty(mainText, "Primary String could not be empty.");

			// Description of Part a Log entry
			Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");

			_mainText = mainText;
			if(discriptionText == string.Empty)
			{
				_missingDiscriptionText = true;
			}
			else
			{
				_discriptionText = discriptionText;
			}

            // Log Entry Icon
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;
		}

		#region Derived

		// Represents Main Text in TableView
		[JsonIgnore]
		public override string MainText
		{
			get
			{
				// A non-null _mainText comes only from the text constructor. The other
				// constructors fall back to the looked-up error texts.
				if (_mainText != null)
				{
					return _mainText;
				}
				else
				{
					// An empty sub group text drops the ": " separator. Example: main group text
					// "A" with sub group text "B" gives "A: B", and with an empty sub group text
					// it gives "A".
					if (_error.SubGroupText == string.Empty)
					{
						return _error.MainGroupText;
					}
					return _error.MainGroupText + ": " + _error.SubGroupText;
				}
			}
		}

		// Represents Description Text in TableView
		[JsonIgnore]
		public override string DiscriptionText
		{
			get
			{
                if (_missingDiscriptionText)
                {
					return string.Empty;
                }
                else
                {
					// A non-null _discriptionText comes only from the text constructor. The other
					// constructors show the timestamp. The format follows the current culture.
					if (_discriptionText != null)
					{
						return _discriptionText;
					}
					return TimeStamp.ToString();
				}
			}
		}

		// Represents the Status Icon shown within TableView
		// Note: (Icon: DiagnosticsDataType -> Table Logger, Error Logger, Event Logger)
		public override DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType
		{
			get
			{
				return _diagnosticsDataRepresentationType;
			}
		}

		#endregion
	}
}
