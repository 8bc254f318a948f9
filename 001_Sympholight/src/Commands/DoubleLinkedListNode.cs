/*
 * Holds one link of the undo history: the commands and nodes on either side, with the
 * parameterless constructor giving an empty starting node.
 */
namespace Sympholight.Commands
{
	internal sealed class DoubleLinkedListNode
	{
		public DoubleLinkedListNode(ICommand newCommand, DoubleLinkedListNode newNode)
		{
			PreviousCommand = newCommand;
			PreviousNode = newNode;
		}

		public DoubleLinkedListNode()
		{

		}

		public ICommand PreviousCommand { get; set; }

		public ICommand NextCommand { get; set; }

		public DoubleLinkedListNode PreviousNode { get; set; }

		public DoubleLinkedListNode NextNode { get; set; }
	}
}
