namespace Prirerio.Osprey.Common.EventInfo
{
	/// <summary>
	/// Enumerate for valid submit actions.
	/// </summary>
	public enum SubmitAction
	{
		/// <summary>
		/// These explicit values start at 1, so an unset value of 0 matches no action.
		/// </summary>
		Submit = 1,
		Cancel = 2,
		Failed = 3
	}
}
