using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
	/// <summary>
	///   The learning ports of an IR block: the event that starts the learning procedure and the event
	///   of a received command. An IR interface block keeps them apart from the event outputs of its
	///   learned commands. The identifiers are this tree's own (the product's are not in this tree),
	///   named after the members.
	/// </summary>
	public static class InfraredBlock
	{
		public static readonly EventInPortDescriptor StartLearningProcedure = new EventInPortDescriptor("StartLearningProcedure", "Start learning", null);

		public static readonly EventOutPortDescriptor CommandReceived = new EventOutPortDescriptor("CommandReceived", "Command received", null);
	}
}
