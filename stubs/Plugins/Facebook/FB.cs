// Stand-in for the Facebook SDK (Facebook.Unity): sign-in is not rebuilt; the SDK is never initialized here, so calls answer with an error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }

	public enum HttpMethod { POST }

	public static class FB
	{
		const string NotInitialized = "FB.Init() has not been called";

		/// <summary>
		/// Always false in this stub, unlike the Facebook SDK, where it turns true once FB.Init has
		/// finished.
		/// </summary>
		public static bool IsInitialized { get { return false; } }

		public static void ActivateApp() { }

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new Result(NotInitialized));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			if (callback != null) callback(new Result(NotInitialized));
		}

		class Result : ILoginResult, IGraphResult
		{
			public Result(string error) { Error = error; }
			public string Error { get; private set; }
			public bool Cancelled { get { return false; } }
			public override string ToString() { return "Facebook result: " + Error; }
		}
	}
}
