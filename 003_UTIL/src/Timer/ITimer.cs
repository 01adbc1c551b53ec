using System;

namespace UTIL.Timer
{
	/// <summary>
	/// Interval is in milliseconds. With AutoReset false, OnElapsed fires once after each Start.
	/// </summary>
	public interface ITimer : IDisposable
	{
		/// <summary>
		/// The timer has elapsed
		/// </summary>
		event EventHandler OnElapsed;

		/// <summary>
		/// Gets and sets, whether the timer should be automatically reset upon elapsing
		/// </summary>
		/// <value><c>true</c> if automatically reset; otherwise, <c>false</c>.</value>
		bool AutoReset { get; set; }

		/// <summary>
		/// Gets and sets the interval of the timer in milliseconds
		/// </summary>
		/// <value>The interval.</value>
		double Interval { get; set; }

        /// <summary>
        /// Starts or restarts the timer
        /// </summary>
        void Start();

		/// <summary>
		/// Stops the timer
		/// </summary>
		void Stop();
	}
}
