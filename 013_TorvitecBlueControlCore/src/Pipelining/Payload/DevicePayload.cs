/*
 * Collects the work for one device pipeline run: control requests that stages add, peek at or pop
 * by type, results that later stages pop by type, and an optional restore point. The lists change
 * in place, so a pop removes items for every later stage.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Storage.Restoration;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
	public class DevicePayload
	{
		public ServiceMode ServiceMode { get; }

		public DevicePayload() : this(ServiceMode.NONE)
		{
		}

		private readonly List<IControlRequest> _controlRequests = new List<IControlRequest>();
		private readonly List<object> _results = new List<object>();

		public DevicePayload(ServiceMode serviceMode)
		{
			ServiceMode = serviceMode;
		}

		public IRestorePoint RestorePoint { get; set; }

		public void AddRequest(IControlRequest request)
		{
			// Duplicates, judged by Equals, are dropped, so the same request added twice runs
			// once.
			if (_controlRequests.Contains(request))
				return;

			_controlRequests.Add(request);
		}

		public IEnumerable<T> PopSortedRequestsFor<T>()
			where T : IControlRequest
		{
			List<T> requests = PeekRequestsFor<T>().ToList();
			requests.Sort();
			foreach (T request in requests)
			{
				_controlRequests.Remove(request);
			}

			return requests;
		}

		public IEnumerable<T> PeekRequestsFor<T>()
			where T : IControlRequest
		{
			return _controlRequests.OfType<T>().ToList();
		}

		public void AddResult<T>(T result)
		{
			_results.Add(result);
		}

		public IEnumerable<T> PopResultsFor<T>()
		{
			List<T> results = _results.OfType<T>().ToList();
			foreach (T result in results)
			{
				_results.Remove(result);
			}

			return results;
		}
	}
}
