/*
 * Log severities, numbered in ascending order from VERBOSE 2 up to NONE 8.
 */
namespace UTIL.Logging
{
	public enum LogLevel
	{
		VERBOSE = 2,
		DEBUG = 3,
		INFO = 4,
		WARN = 5,
		ERROR = 6,
		WTF = 7,
		NONE = 8
	}
}
