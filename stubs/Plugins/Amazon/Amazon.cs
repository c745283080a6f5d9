// Stand-in for the AWS SDK for Unity (S3 over Cognito): objects are written to <persistentDataPath>/S3/<bucket>/<key> on this machine.
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using Amazon.CognitoIdentity;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Amazon.Unity3D;
using UnityEngine;

namespace Amazon
{
	public class RegionEndpoint
	{
		public RegionEndpoint(string systemName) { SystemName = systemName; }
		public string SystemName { get; private set; }
		public override string ToString() { return SystemName; }
	}
}

namespace Amazon.Unity3D
{
	public enum AWSRegion { USEast1 }

	public static class AWSRegionExtensions
	{
		public static RegionEndpoint GetRegionEndpoint(this AWSRegion region)
		{
			return new RegionEndpoint("us-east-1");
		}
	}

	public delegate void AmazonServiceCallback(AmazonServiceResult result);

	public class AmazonServiceResult
	{
		public object Request;
		public Exception Exception;
	}
}

namespace Amazon.CognitoIdentity
{
	public class CognitoAWSCredentials
	{
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }
	}
}

namespace Amazon.S3.Model
{
	public class PostObjectRequest
	{
		public string Key, Bucket;
		public Stream InputStream;
	}
}

namespace Amazon.S3.Util
{
	public static class AmazonS3Util
	{
		// Where this stand-in keeps an object.
		public static string LocalPath(string bucket, string key)
		{
			return Path.Combine(UnityEngine.Application.persistentDataPath, "S3", bucket ?? "", key);
		}
	}
}

namespace Amazon.S3
{
	public class AmazonS3Client
	{
		Coroutine last;

		public AmazonS3Client(CognitoAWSCredentials credentials, RegionEndpoint region) { }

		// As the SDK's client: requests go one after another, each answered on the main thread on a later frame, once done.
		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback callback, object state)
		{
			last = AmazonS3Dispatcher.Ensure().StartCoroutine(Post(last, request, callback));
		}

		// An upload is the slowest request on the player's connection: it is stored (off the main thread, as HTTP.Request
		// sends) once no other request is in flight, and answered at the end of the first frame after that; the stream is
		// closed, as the SDK does.
		IEnumerator Post(Coroutine previous, PostObjectRequest request, AmazonServiceCallback callback)
		{
			if (previous != null) yield return previous;
			while (Engine.Busy > 0) yield return null;
			var result = new AmazonServiceResult { Request = request };
			int sentFrame = Time.frameCount;
			Engine.BeginWork();
			Task store = Task.Run(() => {
				try {
					string path = AmazonS3Util.LocalPath(request.Bucket, request.Key);
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (var file = File.Create(path)) request.InputStream.CopyTo(file);
				} catch (Exception e) {
					result.Exception = e;
				} finally {
					if (request.InputStream != null) request.InputStream.Dispose();
					Engine.EndWork();
				}
			});
			while (!store.IsCompleted || Time.frameCount <= sentFrame) yield return new WaitForEndOfFrame();
			if (callback != null) callback(result);
		}
	}

	// The SDK's main-thread object: runs the clients' requests on the frame loop. Kept across scenes.
	class AmazonS3Dispatcher : MonoBehaviour
	{
		static AmazonS3Dispatcher instance;

		internal static AmazonS3Dispatcher Ensure()
		{
			if (instance == null) {
				GameObject go = new GameObject("AmazonS3Client");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AmazonS3Dispatcher>();
			}
			return instance;
		}
	}
}
