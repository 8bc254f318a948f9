using System;
using System.Globalization;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// The state a button shows: it is on while a property of a content object compares with a
	/// value as the operator says. Target names the property as "class:object id:property";
	/// Info is the text the editor shows; ValueType names the property's value type. Kept as
	/// text: the five parts, each escaped, separated by '|'.
	/// </summary>
	public sealed class StateActionObject
	{
		public StateActionObject(string target, OperatorModes op, string value, string info, string valueType)
		{
			Target = target;
			Op = op;
			Value = value;
			Info = info;
			ValueType = valueType;
		}

		public string Target { get; }

		public OperatorModes Op { get; }

		public string Value { get; }

		public string Info { get; }

		public string ValueType { get; }

		public static string Format(StateActionObject state)
		{
			return string.Join("|", Escape(state.Target), state.Op.ToString(), Escape(state.Value), Escape(state.Info), Escape(state.ValueType));
		}

		public static bool TryParse(string text, out StateActionObject state)
		{
			state = null;
			string[] parts = (text ?? string.Empty).Split('|');
			if (parts.Length != 5 || !Enum.TryParse(parts[1], out OperatorModes op) || !Enum.IsDefined(typeof(OperatorModes), op))
			{
				return false;
			}
			state = new StateActionObject(Uri.UnescapeDataString(parts[0]), op, Uri.UnescapeDataString(parts[2]), Uri.UnescapeDataString(parts[3]), Uri.UnescapeDataString(parts[4]));
			return true;
		}

		private static string Escape(string part)
		{
			return Uri.EscapeDataString(part ?? string.Empty);
		}
	}
}
