namespace LoG
{
	/// <summary>
	/// What was built, read from StreamingAssets/BuildInfo.json.
	/// </summary>
	public class BuildInfo
	{
		public string BuildId { get; set; }

		public string BuildType { get; set; }

		public string Platform { get; set; }

		public string OperatingSystem { get; set; }
	}
}
