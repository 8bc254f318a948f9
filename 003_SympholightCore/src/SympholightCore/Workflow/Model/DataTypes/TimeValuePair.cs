/*
 * Holds a time and a double and converts the pair to and from the text "time#value". Arrays of
 * pairs are serialized either as one semicolon-joined string or as a list of strings, one per
 * element. Parsing an array goes element by element and yields null for the whole array as soon as
 * one element fails. For the single-string form, a null array maps to null text and back, and an
 * empty array maps to "" and back. A null array written as a list gives an empty list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Torverex.Contracts.Internal;

namespace SympholightCore.Workflow.Model.DataTypes
{
	public class TimeValuePair
	{
		DateTime time;
		double val;

		public TimeValuePair()
		{
		}

		public DateTime Time
		{
			get { return time; }
			set { time = value; }
		}

		public double Value
		{
			get { return val; }
			set { val = value; }
		}

		public override string ToString()
		{
			// The value is written with the invariant culture so TryParse can read it back
			// anywhere. The time is written as an invariant long time, so only the time of day
			// survives a round trip and the date is lost.
			return this.Time.ToString("T", CultureInfo.InvariantCulture) + "#" + this.Value.ToString(CultureInfo.InvariantCulture);
		}

		public static bool TryParse(string valueString, out TimeValuePair timeValuePair)
		{
			var parseSucceeded = false;
			timeValuePair = null;

			// Text with a second '#' splits into three parts and fails, and so does text with no
			// '#'.
			string[] parts = valueString.Split('#');

			if (parts.Length == 2)
			{
				DateTime time;
				double val;

				// Without AllowLeadingWhite or AllowTrailingWhite, padding around the parts is
				// rejected. The date part is parsed with invariant formats, matching the invariant
				// long time that ToString produces.
				if (DateTime.TryParse(parts[0], CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.None, out time) &&
					double.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
				{
					timeValuePair = new TimeValuePair { Time = time, Value = val };
					parseSucceeded = true;
				}
			}

			return parseSucceeded;
		}

		public override bool Equals(object obj)
		{
			var other = obj as TimeValuePair;

			// The GetType check makes an instance of a subclass unequal to a base instance, even
			// when Time and Value match.
			if (other == null || GetType() != obj.GetType())
			{
				return false;
			}

			// double.Epsilon is the smallest positive double, so this test holds only when the
			// difference is exactly zero. A NaN Value never equals anything, because comparisons
			// with NaN are false.
			return other.Time.Equals(Time) && Math.Abs(other.Value - Value) < double.Epsilon;
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiplication wrap on overflow instead of throwing in a checked
			// build.
			unchecked
			{
				return (Time.GetHashCode() * 397) ^ Value.GetHashCode();
			}
		}
	}

	public sealed class TimeValuePairArraySerializer : IArrayValueTypeSerializer<TimeValuePair[]>, IValueTypeSerializer<TimeValuePair[]>
	{
		TimeValuePairArraySerializer()
		{
		}

		public static readonly TimeValuePairArraySerializer Instance = new TimeValuePairArraySerializer();

		public string GetTextValue(TimeValuePair[] value)
		{
			string result = null;

			if (value != null)
			{
				if (value.Length > 0)
				{
					result = value[0].ToString();

					for (int i = 1; i < value.Length; ++i)
					{
						// Example: two pairs become "12:30:00#1.5;08:00:00#2", because the
						// invariant long time pattern is HH:mm:ss.
						result += ";" + value[i];
					}
				}
				else
				{
					result = string.Empty;
				}
			}

			return result;
		}

		public bool ParseTextValue(string textValue, bool requiresValue, TimeValuePair[] fallbackValue, out TimeValuePair[] value)
		{
			if (textValue == null)
			{
				value = null;
				return true;
			}

			if (textValue.Length == 0)
			{
				value = new TimeValuePair[0];
				return true;
			}

			string[] textValues = textValue.Split(';');
			var values = new TimeValuePair[textValues.Length];

			var success = true;

			// The loop stops at the first element that fails, and the whole result becomes null.
			// For example, "12:00:00#1;bad" returns false, and a trailing ';' adds an empty last
			// part that also fails.
			for (int i = 0; success && i < textValues.Length; ++i)
			{
				success = TimeValuePair.TryParse(textValues[i], out values[i]);
			}

			value = success ? values : null;
			return success;
		}

		public System.Collections.Generic.IList<string> GetTextValues(TimeValuePair[] values)
		{
			// A null array gives an empty list rather than null, so passing that list to
			// ParseTextValues returns an empty array.
			if (values == null)
			{
				return new System.Collections.Generic.List<string>();
			}

			var result = new System.Collections.Generic.List<string>(values.Length);

			if (values.Length > 0)
			{
				for (int i = 0; i < values.Length; ++i)
				{
					result.Add(values[i].ToString());
				}
			}

			return result;
		}

		public bool ParseTextValues(System.Collections.Generic.IReadOnlyList<string> textValues, bool requiresValue, TimeValuePair[] fallbackValue, out TimeValuePair[] value)
		{
			if (textValues == null)
			{
				value = null;
				return true;
			}

			if (textValues.Count == 0)
			{
				value = new TimeValuePair[0];
				return true;
			}

			var values = new TimeValuePair[textValues.Count];

			var success = true;

			for (int i = 0; i < textValues.Count; ++i)
			{
				success &= TimeValuePair.TryParse(textValues[i], out values[i]);

				if (!success)
				{
					break;
				}
			}

			value = success ? values : null;
			return success;
		}
	}
}
