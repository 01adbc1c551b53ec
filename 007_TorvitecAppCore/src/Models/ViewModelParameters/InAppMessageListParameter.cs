/*
 * Immutable parameter object for the in-app message list. It carries an assembly, title, package
 * name, backend URI, language id and error message.
 */
using System;
using System.Reflection;
using Torvitec.App.Core.InAppMessage;
using Torvitec.Core;

namespace Torvitec.App.Core.Models.ViewModelParameters
{
	public class InAppMessageListParameter
	{
		
		public Assembly Assembly { get; }
		public String Title { get; }
		public String PackageName { get; }
		public Uri BackendUri { get; }
		public String LanguageId { get; }
		public String ErrorMessage { get;  }

		public InAppMessageListParameter (Assembly assembly, String title, string packageName, Uri backendUri, String languageId, String errorMessage)
		{
			// All six arguments must be non-null; the first null one makes the guard fail before
			// any property is set.
			Guard.NotNull (assembly, nameof (assembly));
			Guard.NotNull (title, nameof (title));
			Guard.NotNull (packageName, nameof (packageName));
			Guard.NotNull (backendUri, nameof (backendUri));
			Guard.NotNull (languageId, nameof (languageId));
			Guard.NotNull (errorMessage, nameof (errorMessage));

			Assembly = assembly;
			Title = title;
			PackageName = packageName;
			BackendUri = backendUri;
			LanguageId = languageId;
			ErrorMessage = errorMessage;
		}
	}
}
