/*
 * Uploads recorded .wav files from a local folder to an S3 bucket with Cognito credentials, and
 * deletes each file and its .txt parameter file once the game server has the audio. PostObject
 * opens the file, stores the key and local paths in uploadingFiles, and starts an asynchronous
 * post. PostObjectCallback reads the parameter JSON for that key and reports the S3 URL to Server.
 * The success handler maps the returned URL back to the key and deletes both files. Awake must run
 * before PostObject because it creates the dictionary and the output path.
 */
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Amazon.Unity3D;
using Amazon.CognitoIdentity;
using System.IO;
using System;
using System.Collections.Generic;

public class AmazonS3Manager : MonoBehaviour
{
	/// <summary>
	/// The identity pool may live in a different region from the bucket, so the two endpoints are
	/// set separately.
	/// </summary>
	public  AWSRegion cognitoRegion;
	public  AWSRegion s3Region;	
	public string bucketName    = string.Empty;
	public string cognitoIdentityPool     = string.Empty;
	/// <summary>
	/// Keyed by upload key, which is the .wav file name; an entry stays until the server success
	/// event removes it.
	/// </summary>
	private  Dictionary<string,FileMetaData> uploadingFiles;
	private string outputDir;
	private long activityID = 0;
	private AmazonS3Client _S3Client;
	
	public string OutputDir
	{
		get{return outputDir;}
	}
	
	/// <summary>
	/// Builds the client only when none exists, so it also works if PostObject runs before Start
	/// has created one.
	/// </summary>
	private AmazonS3Client S3Client
	{
		get
		{
			if (_S3Client == null)
			{
				Debug.Log("AMAZON: S3Client no existe, creando");

				Debug.Log("AMAZON: creamos CognitoAWSCredentials pasando parameters:");
				Debug.Log("AMAZON: parameter1 = " + cognitoIdentityPool);
				Debug.Log("AMAZON: parameter2 = " + cognitoRegion.GetRegionEndpoint());
				CognitoAWSCredentials cc = new CognitoAWSCredentials(cognitoIdentityPool, cognitoRegion.GetRegionEndpoint());
				
				Debug.Log("AMAZON: Creamos S3Client pasando parameters:");
				Debug.Log("AMAZON: parameter1 = " + cc);
				Debug.Log("AMAZON: parameter2 = " + s3Region.GetRegionEndpoint());
				_S3Client = new AmazonS3Client(cc, s3Region.GetRegionEndpoint());
			}
			
			Debug.Log("AMAZON: S3Client existe, devolviendo");
		
			return _S3Client;
		}
	}
	
	void Awake() 
	{
		DontDestroyOnLoad(gameObject);
		
		uploadingFiles = new Dictionary<string,FileMetaData>();
		
		// Ends with a slash, so callers can append a file name directly.
		outputDir = Application.persistentDataPath + "/practicedAudios/";
	}
	
	void Start() 
	{
		_S3Client = new AmazonS3Client(new CognitoAWSCredentials(cognitoIdentityPool, cognitoRegion.GetRegionEndpoint()), 
			s3Region.GetRegionEndpoint());	
		
		try
		{	
			// Si existe el directorio, Resubir
			DirectoryInfo info=new DirectoryInfo(outputDir);
			// A missing directory throws here, and the catch below then creates it.
			FileInfo[] fileInfo=info.GetFiles();
			foreach(FileInfo file in fileInfo)
			{
				if(file.Extension.Equals(".wav"))
				{
					// Takes the text before the first dot, so "rec1.wav" becomes "rec1.txt" in the
					// same folder.
					string paramsFile = file.DirectoryName + "/" + file.Name.Split('.')[0] + ".txt";
					if(File.Exists(paramsFile))
					{
						PostObject(file.Name,file.FullName,paramsFile);
					}
					else
					{
						// A recording without parameters can never be reported to the server, so
						// it is removed rather than uploaded.
						File.Delete(file.FullName);
					}
				}	
			}
		}
		catch(Exception)
		{
			// Si no existe el directorio, no subir nada, crear
			Directory.CreateDirectory(OutputDir);
		}
	}
	
	void OnEnable()
	{
		// Handlers are attached only while enabled, so responses that arrive while disabled delete
		// nothing.
		Server.PostSocialActivityAudioSuccess += OnPostSocialActivityAudioSuccess;
		Server.PostSocialActivityAudioFailed += OnPostSocialActivityAudioFailed;
	}
	
	void OnDisable()
	{
		Server.PostSocialActivityAudioSuccess -= OnPostSocialActivityAudioSuccess;
		Server.PostSocialActivityAudioFailed -= OnPostSocialActivityAudioFailed;
	}
	

	public void PostObject(string uploadKey, string filePath, string paramsFilePath)
	{
		Debug.Log("amazon PostOBJECT 1");
		
		Stream fileToUpload = null;
		
		try 
		{
			fileToUpload = new FileStream(filePath, 
			                              FileMode.Open, FileAccess.Read, FileShare.Read);
		}
		catch (IOException ioE) 
		{
			Debug.Log("AMAZON: POSTOBJECT EXCEPTION " + ioE);
			Debug.LogException(ioE);
			return;
		}
		
		Debug.Log("amazon PostOBJECT 2");

		PostObjectRequest request = new PostObjectRequest()
		{
			Key             = uploadKey,
				Bucket          = bucketName,
				InputStream     = fileToUpload  
		};
		
		FileMetaData fileMetaData = new FileMetaData();
		fileMetaData.filePath = filePath;
		fileMetaData.paramsFilePath = paramsFilePath;
		
		Debug.Log ("AMAZON: Adding Uploadingfiles");
		// Dictionary.Add throws on a key that is already pending, so the same file name cannot be
		// posted twice until success removes it.
		uploadingFiles.Add (uploadKey, fileMetaData);
		Debug.Log ("AMAZON: s3client ");
		S3Client.PostObjectAsync(request, PostObjectCallback, null);
	}
	
	private void PostObjectCallback(AmazonServiceResult result)
	{
		if (result.Exception == null) 
		{
			// The key is taken back from the finished request to find the parameter file for this
			// upload.
			var uploadKey = (result.Request as PostObjectRequest).Key;
			var json = System.IO.File.ReadAllText(uploadingFiles[uploadKey].paramsFilePath);
			
			Dictionary<string, object> parameters;
			try
			{
				parameters = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
			}
			catch
			{
				Debug.LogException(result.Exception);
				Debug.LogError("amazon S3 Upload Object fail");
				return;
			}
			
			// A missing key throws, and the casts expect whole numbers, since the JSON parser
			// yields those as long.
			activityID = (long)parameters["activity_id"];
			long groupID = (long)parameters["group_id"];
			string url = "https://s3.amazonaws.com/" + bucketName + "/" + uploadKey;
			long audioLength = (long)parameters["audio_length"];

			 Server.PostSocialActivityAudio((int)activityID, (int)groupID, url, audioLength);	

			Debug.Log (uploadKey);
		}
		else
		{
			Debug.LogException(result.Exception);
			Debug.LogError("amazon S3 Upload Object fail");
		}
	}
	
	void OnPostSocialActivityAudioSuccess(string result)
	{
		Debug.Log("PostSocialActivityAudioSuccess");
		
		// The recording and its params are kept until the server holds the audio; a failed post leaves them for the next start's upload
		string url = (string)((Dictionary<string, object>)MiniJSON.Json.Deserialize(result))["audio_url"];
		string uploadKey = url.Substring(url.LastIndexOf('/') + 1);
		// The event may report audio whose key is not pending here, so unknown keys are ignored.
		if (uploadingFiles.ContainsKey(uploadKey))
		{
			File.Delete(uploadingFiles[uploadKey].filePath);
			File.Delete(uploadingFiles[uploadKey].paramsFilePath);
			
			uploadingFiles.Remove(uploadKey);
		}
	}
	
	void OnPostSocialActivityAudioFailed(int errorcode, string result)
	{
		Debug.Log("PostSocialActivityAudioFailed: " + errorcode + " - " + result);
	}
}
