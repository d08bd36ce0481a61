// Stand-in for Unity's UnityEngine.WWW: a real HTTP GET in the background.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>
		/// A fixed ten-second timeout; Unity's WWW has no timeout to set.
		/// </summary>
		static HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

		Task<string> request;

		public WWW(string url)
		{
			request = Task.Run(() => client.GetStringAsync(url));
		}

		public bool isDone { get { return request.IsCompleted; } }

		// null until done, and when the request succeeded
		public string error
		{
			get
			{
				if (!request.IsCompleted || request.Status == TaskStatus.RanToCompletion)
					return null;
				Exception e = request.Exception != null ? request.Exception.GetBaseException() : null;
				return e != null ? e.Message : "request cancelled";
			}
		}

		public string text { get { return request.Status == TaskStatus.RanToCompletion ? request.Result : ""; } }
	}
}
