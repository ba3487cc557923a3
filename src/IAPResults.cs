/// <summary>
/// Outcome of an in-app purchase: it succeeded or failed.
/// </summary>
public enum IAPResults
{
	Success,
	Failed
}
