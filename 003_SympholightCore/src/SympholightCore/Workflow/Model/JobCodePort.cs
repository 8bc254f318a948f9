namespace SympholightCore.Workflow.Model
{
	/// <summary>
	/// The port through which a block takes its user code (the job code, see
	/// JobCodeRuntimeBlockProperty); a runtime block finds it by this identifier.
	/// </summary>
	static class JobCodePort
	{
		public const string Port = "JobCode";
	}
}
