// Stand-in for the AWS SDK for Unity (S3 over Cognito): objects are written to <persistentDataPath>/S3/<bucket>/<key> on this machine.
using System;
using System.IO;
using Amazon.CognitoIdentity;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Amazon.Unity3D;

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
		public AmazonS3Client(CognitoAWSCredentials credentials, RegionEndpoint region) { }

		// Stores the stream (and closes it, as the SDK does), then calls back on the calling (main) thread.
		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback callback, object state)
		{
			var result = new AmazonServiceResult { Request = request };
			try {
				string path = AmazonS3Util.LocalPath(request.Bucket, request.Key);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (var file = File.Create(path)) request.InputStream.CopyTo(file);
			} catch (Exception e) {
				result.Exception = e;
			} finally {
				if (request.InputStream != null) request.InputStream.Dispose();
			}
			if (callback != null) callback(result);
		}
	}
}
