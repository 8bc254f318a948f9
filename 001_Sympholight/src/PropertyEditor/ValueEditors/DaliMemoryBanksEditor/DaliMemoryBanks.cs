/*
 * Wraps a content string so two instances compare equal through the non-generic IEqualityComparer
 * when their Content strings match.
 */
using System.Collections;

// ReSharper disable PossibleNullReferenceException

namespace Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor
{
	public sealed class DaliMemoryBanks : IEqualityComparer
	{
		private string _content;
		
		public DaliMemoryBanks() { Content = string.Empty; }
		public DaliMemoryBanks(string content) { Content = content; }

		public string Content
		{
			get=> _content;
			set => _content = value;
		}

		public override string ToString() => Content;
		
		/// <summary>
		/// Two references to the same object, or two nulls, are equal; otherwise both must be
		/// DaliMemoryBanks with equal Content, so null or any other type gives false.
		/// </summary>
		public new bool Equals(object x, object y)
		{
			if (x == y)
			{
				return true;
			}
			if (x is DaliMemoryBanks left)
			{
				if (y is DaliMemoryBanks right)
				{
					return left.Content == right.Content;
				}
			}
			return false;
		}

		public int GetHashCode(object obj) => Content.GetHashCode();
	}
}
