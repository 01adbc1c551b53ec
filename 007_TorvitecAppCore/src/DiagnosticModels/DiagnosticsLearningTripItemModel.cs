using System;
using System.Text.Json.Serialization;

using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using MvvmCross.Localization;
using MvvmCross;

namespace Torvitec.App.Core.DiagnosticModels
{
	/// <summary>
	/// List row for the last learning trip. Unless given to the text constructor, main and description
	/// texts are built on each read from the localized strings and the stored type, time and cycle count.
	/// </summary>
	[JsonDerivedType(typeof(DiagnosticsLearningTripItemModel), nameof(DiagnosticsLearningTripItemModel))]
	public class DiagnosticsLearningTripItemModel : BaseDiagnosticsDataItemModel
	{
		private readonly IMvxLanguageBinder _languageBinder;

		private DiagnosticsDataRepresentationType _diagnosticsDataRepresentationType;

		private string _mainText;
		private string _discriptionText;

		public LearningTripType LearningTrip { get; set; }

		public uint DoorcyclesAtLearningTrip { get; set; }

		// Timestamp at the moment of the last learning trip
		public DateTime TimeStampAtLearningTrip { get; set; } = DateTime.MinValue;

		// JsonConstructor for Serializer
		[JsonConstructor]
		public DiagnosticsLearningTripItemModel(
			uint doorCyclesAtLearningTrip,
			DateTime timeStampAtLearningTrip,
			LearningTripType learningTrip,
			DiagnosticsDataType diagnosticsDataType = DiagnosticsDataType.LearningTrip)
			: base(diagnosticsDataType)
		{
			// Learning Trip Type
			LearningTrip = learningTrip;
			// The icon is fixed to LearningTrip here, whatever diagnosticsDataType was passed to
			// the base.
			_diagnosticsDataRepresentationType = DiagnosticsDataRepresentationType.LearningTrip;

			// Day and Time since last learning trip
			TimeStampAtLearningTrip = timeStampAtLearningTrip;

			// Doorcycles at the moment of the last learning trip
			DoorcyclesAtLearningTrip = doorCyclesAtLearningTrip;

			// Resolved from the IoC container at construction, so deserializing or creating this
			// model needs a registered language binder.
			_languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
		}

		#region Derived

		// Represents Main Text in TableView
		[JsonIgnore]
		public override string MainText
		{
			get
			{
				if (_mainText != null)
				{
					return _mainText;
				}
				// Any type other than Force gets the track text.
				if (LearningTrip == LearningTripType.Force)
				{
					return _languageBinder.GetText("diagnostics_last_learningtrip_force");
				}
				else
				{
					return _languageBinder.GetText("diagnostics_last_learningtrip_track");
				}
			}
		}

		// Represents Description Text in TableView
		[JsonIgnore]
		public override string DiscriptionText
		{
			get
			{
				if (_discriptionText != null)
				{
					return _discriptionText;
				}
				// Example: with the time label "Time" and the cycles label "Cycles", a trip at
				// 1200 cycles gives "Time: <short date and time>, Cycles: 1200". The date uses the
				// "g" pattern of the current culture.
				string subtext = _languageBinder.GetText("diagnostics_time") + ": " + TimeStampAtLearningTrip.ToString("g") + ", " +
				        _languageBinder.GetText("diagnostics_cycles") + ": " + DoorcyclesAtLearningTrip.ToString();
				return subtext;
			}
		}

		// Represents the Status Icon shown within TableView
		// Note: (Icon: DiagnosticsDataType -> Table Logger, Error Logger, Event Logger)
		[JsonIgnore]
		public override DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType
		{
			get
			{
				return _diagnosticsDataRepresentationType;
			}
		}
        #endregion

        #region Additional Constructors
        /// <summary>
        /// The texts stored here are returned by MainText and DiscriptionText in place of the text
        /// built from LearningTrip, the timestamp and the cycle count.
        /// </summary>
        public DiagnosticsLearningTripItemModel(string mainText, string discriptionText, DiagnosticsDataRepresentationType diagnosticsDataRepresentationType)
        : base(DiagnosticsDataType.LearningTrip)
        {
            Guard.NotEmpty(mainText, "Primary String could not be empty.");
            Guard.NotEmpty(discriptionText, "Secondary String could not be empty.");

            // Description of Part a Log entry
            Guard.NotNull(diagnosticsDataRepresentationType, "Icon could not be empty.");

            _mainText = mainText;
            _discriptionText = discriptionText;

            // Log Entry Icon
            _diagnosticsDataRepresentationType = diagnosticsDataRepresentationType;

            _languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }
        #endregion
    }
}
