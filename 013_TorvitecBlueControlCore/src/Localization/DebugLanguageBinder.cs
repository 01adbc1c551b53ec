/*
 * Wraps another language binder and returns each text it looks up concatenated Repeat times, for
 * both plain and formatted lookups. With Repeat 3, "Save" becomes "SaveSaveSave"; a Repeat of zero
 * or less yields an empty string.
 */
using MvvmCross.Localization;
using System;

namespace Torvitec.BlueControl.Core.Localization
{
	public class DebugLanguageBinder : IMvxLanguageBinder
	{
		private readonly IMvxLanguageBinder _implementation;

		public DebugLanguageBinder(IMvxLanguageBinder implementation, int repeat = 1)
		{
			_implementation = implementation;
			Repeat = repeat;
		}

		public int Repeat { get; set; }

		public string GetText(string entryKey)
		{
			string rawText = _implementation.GetText(entryKey);
			return RepeatText(rawText);
		}

		public string GetText(string entryKey, params object[] args)
		{
			string rawText = _implementation.GetText(entryKey, args);
			return RepeatText(rawText);
		}

		private string RepeatText(string rawText)
		{
			string result = String.Empty;
			for (int i = 0; i < Repeat; i++)
			{
				result += rawText;
			}

			return result;
		}
	}
}
