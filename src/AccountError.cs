namespace LoG
{
	/// <summary>
	/// What went wrong in an account operation; operations that succeed return null instead.
	/// </summary>
	public class AccountError
	{
		public AccountOutcome Outcome { get; set; }
		public string ErrorMessage { get; set; }
	}
}
