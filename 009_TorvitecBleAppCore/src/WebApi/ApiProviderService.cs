using System.Net.Http;
using Refit;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.App.Core.InAppMessage;
using MvvmCross.IoC;
using RichardSzalay.MockHttp;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.WebApi
{
	/// <inheritdoc />
	public class ApiProviderService : IApiProviderService
	{
		private readonly IApplicationConfiguration _applicationConfiguration;
		private readonly IMvxIoCProvider _iocProvider;

		/// <summary>
		/// Gets the ApiBaseUrl.
		/// </summary>
		protected string ApiBaseUrl =>
			_applicationConfiguration.BackendApiBaseUrl.AbsoluteUri;

		/// <summary>
		/// Gets the InAppMessageUrl.
		/// </summary>
		protected string InAppMessageUrl => _applicationConfiguration.InAppMessageApiEndpoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApiProviderService"/> class.
		/// </summary>
		/// <param name="applicationConfiguration">Instance of the application configuration.</param>
		/// <param name="iocProvider">IocProvider instance.</param>
		public ApiProviderService(IApplicationConfiguration applicationConfiguration, IMvxIoCProvider iocProvider)
		{
			Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
			Guard.NotNull(iocProvider, nameof(iocProvider));

			_applicationConfiguration = applicationConfiguration;
			_iocProvider = iocProvider;
		}

		/// <inheritdoc />
		public IAuthenticationApi GetAuthenticationApi()
		{
			//The GetSingleton<T> method of the mvvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			var httpClient = new HttpClient(httpClientHandler) {BaseAddress = new System.Uri(ApiBaseUrl)};

			// Each call builds a new HttpClient on the one singleton handler, so every API client
			// shares that handler's connections and configuration.
			return RestService.For<IAuthenticationApi>(CreateHttpClient(ApiBaseUrl), CreateRefitSettings());
		}

		/// <inheritdoc />
		public IKeyExchangeApi GetKeyExchangeApi()
		{
			//The GetSingleton<T> method of the mvvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			var httpClient = new HttpClient(httpClientHandler) { BaseAddress = new System.Uri(ApiBaseUrl) };

			return RestService.For<IKeyExchangeApi>(CreateHttpClient(ApiBaseUrl), CreateRefitSettings());
		}

		/// <inheritdoc />
		public IInAppPurchaseVerificationApi GetInAppPurchaseVerificationApi()
		{
			// When the simulate flag is set, receipt checks never reach the network. The handler
			// answers the Google and Apple verification routes with a fixed "valid" response.
			if (BuildConfigurations.ConfigSimulateInAppBillingVerification)
			{
				var mockHttpMessageHandler =
					new MockHttpMessageHandler(BackendDefinitionBehavior.NoExpectations);
				// Routes are matched on the full URL, so these strings must equal the base address
				// joined with the Refit route paths.
				mockHttpMessageHandler.When(ApiBaseUrl + "/verifyReceipt/google")
					.Respond("application/json", "{ 'status':'valid','purchase_id':'ABx3u7'}");

				mockHttpMessageHandler.When(ApiBaseUrl + "/verifyReceipt/apple")
					.Respond("application/json", "{ 'status':'valid','purchase_id':'ABx3u7'}");

				var httClient = mockHttpMessageHandler.ToHttpClient();
				// The same base address is used for the routes above, so Refit's relative paths
				// resolve to URLs the handler recognises.
				httClient.BaseAddress = new System.Uri(ApiBaseUrl);

				return RestService.For<IInAppPurchaseVerificationApi>(httClient);
			}

			//The GetSingleton<T> method of the mvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			var httpClient = new HttpClient(httpClientHandler) { BaseAddress = new System.Uri(ApiBaseUrl) };

			return RestService.For<IInAppPurchaseVerificationApi>(CreateHttpClient(ApiBaseUrl), CreateRefitSettings());
		}

		/// <inheritdoc />
		public IBackupApi GetBackupApi()
		{
			//The GetSingleton<T> method of the mvvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			var httpClient = new HttpClient(httpClientHandler) { BaseAddress = new System.Uri(ApiBaseUrl) };
			
			return RestService.For<IBackupApi>(CreateHttpClient(ApiBaseUrl), CreateRefitSettings());
		}

		/// <inheritdoc />
		public IInAppMessageApi GetInAppMessageApi()
		{
			//The GetSingleton<T> method of the mvvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			var httpClient = new HttpClient(httpClientHandler) { BaseAddress = new System.Uri(InAppMessageUrl) };

			// The in-app message client uses its own endpoint string from configuration, not the
			// backend base URL.
			return RestService.For<IInAppMessageApi>(CreateHttpClient(InAppMessageUrl), CreateRefitSettings());
		}

		private HttpClient CreateHttpClient(string url)
		{
			//The GetSingleton<T> method of the mvvmcross IMvxIoCProvider does not implement the attribute naming logic of
			//the SingletonAttribute attribute (which we are using to register the HttpClientHandler in the First Chance Exception Handler).
			//To get the desired HttpClientHandler within the instances below we are using the GetSingleton<T> method of the IMvxIoCProvider instance.
			var httpClientHandler = _iocProvider.GetSingleton<HttpClientHandler>();
			// BaseAddress needs an absolute URI. new Uri throws UriFormatException for a relative
			// or malformed string, so a bad configured endpoint fails here when the client is
			// built.
			return new HttpClient(httpClientHandler) { BaseAddress = new System.Uri(url) };
		}

		private RefitSettings CreateRefitSettings()
		{
			// All request and response bodies use System.Text.Json with the options from
			// TelnoTraJsonSettingsBuilder. JsonPropertyName attributes such as those on
			// ResetPasswordRequest set the wire names.
			return new RefitSettings { ContentSerializer = new SystemTextJsonContentSerializer(new TelnoTraJsonSettingsBuilder().Build()) };
		}
	}
}
