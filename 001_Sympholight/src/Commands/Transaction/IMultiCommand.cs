using System.Collections;
using System.Collections.Generic;

namespace Sympholight.Commands.Transaction
{
	/// <summary>
	/// Represents a <see cref="List&lt;ICommand&gt;" />that implements ICommand
	/// and does execution/unexecution of all containing commands.
	/// </summary>
	public interface IMultiCommand : ICommand, IList<ICommand>
	{
		/// <summary>
		/// Decides whether to execute commands or not upon a call to Execute().
		/// 
		/// If <see cref="MultiCommand.IsDelayed"/> is false, the commands will not
		/// be executed by Execute().
		/// </summary>
		bool IsDelayed
		{
			// MultiCommand.Execute runs its commands only while this is true.
			get;
			set;
		}
	}
}
