namespace LoG
{
	/// <summary> Describes the type and purpose of a scene. </summary>
	public enum SceneType
	{
		/// <summary> [None]. </summary>
		None,
		/// <summary> [Simple]. </summary>
		Simple,
		/// <summary> [Level]. </summary>
		Level,
		/// <summary> [Game]. </summary>
		Game,
		/// <summary> [Launch]. </summary>
		Launch,
		/// <summary> [Test]. </summary>
		Test,
		/// <summary> [Starchart]. </summary>
		Starchart,
		/// <summary> [Ship]. </summary>
		Ship,
		/// <summary> [Playground]. </summary>
		Playground,
	}
}
