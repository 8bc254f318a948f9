namespace SympholightCore.Scripting.Management
{
	using System;

	/// <summary>
	/// Event args passed when an event regarding a message from the Script.
	/// </summary>
	public sealed class ScriptMessageEventArgs : EventArgs
	{
		//--------------------------------------------------------------------------
		// Nested types
		//--------------------------------------------------------------------------

		#region Nested types

		/// <summary>
		/// Types of messages passed through the work
		/// </summary>
		public enum MessageType
		{
			/// <summary>
			/// Compile uses InfoMessage for start, success, failure and abort notices as well, so
			/// the type says nothing about the outcome.
			/// </summary>
			InfoMessage,
			WarningMessage,
			ErrorMessage
		}

		#endregion

		//--------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------

		#region Fields

		private readonly MessageType type;
		/// <summary>
		/// ScriptManager passes an empty string, never null, when a message belongs to no single
		/// script.
		/// </summary>
		private readonly string scriptName;
		private readonly string messageText;
		private readonly int lineNo;

		private readonly int columnNo;
		#endregion

		//--------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">Type of message</param>
		/// <param name="scriptName">Name of the script the message belongs to.</param>
		/// <param name="messageText">Content.</param>
		/// <param name="lineNo">Line no, defaults to -1</param>
		/// <param name="columNo">Colum no, defaults to -1</param>
		public ScriptMessageEventArgs(MessageType type, string scriptName, string messageText, int lineNo = -1, int columNo = -1)
		{
			// A value of -1 for lineNo or columNo means no source position is known. Info messages
			// created by ScriptManager always use these defaults.
			this.scriptName  = scriptName;
			this.messageText = messageText;
			this.type        = type;
			this.lineNo      = lineNo;
			this.columnNo    = columNo;
		}

		#endregion

		//--------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------

		#region Properties

		/// <summary>
		/// Returns the message type.
		/// </summary>
		public MessageType Type
		{
			get { return this.type; }
		}

		/// <summary>
		/// Returns the name of the script that this messages was produced by
		/// </summary>
		public string ScriptName
		{
			get { return this.scriptName; }
		}

		/// <summary>
		/// Returns the message text.
		/// </summary>
		public string MessageText
		{
			get { return this.messageText; }
		}

		/// <summary>
		/// Returns the line no.
		/// </summary>
		public int LineNo
		{
			get { return this.lineNo; }
		}

		/// <summary>
		/// Returns the column no.
		/// </summary>
		public int ColumnNo
		{
			get { return this.columnNo; }
		}

		#endregion
	}
}
