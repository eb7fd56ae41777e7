namespace LoG
{
	public partial class TestManagerBolt
	{
		/// <summary>
		/// Logs the reason as an error and ends the wait, as Finish does.
		/// </summary>
		[Bolt]
		public override void Fail(string reason)
		{
			_log.Error(reason);
			_isFinished = true;
		}
	}
}
