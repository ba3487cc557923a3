public enum IAPResults
{
	Success,
	Paid = Success,
	Failed
}
