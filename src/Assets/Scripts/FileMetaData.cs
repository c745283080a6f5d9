/// <summary>
/// Holds a file's path and the path of its parameters file.
/// </summary>
public class FileMetaData
{
	public string filePath;
	public string paramsFilePath;
}
