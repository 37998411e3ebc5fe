using System.Text;
using System.Text.RegularExpressions;

namespace Intuit.Spc.Foundations.Portability
{
	/// <summary>
	/// A mutable string whose ReplaceAll reads its replacement as a regular expression
	/// replacement: a backslash takes the next character literally and $n stands for group n.
	/// </summary>
	public class SpcfStringBuilder
	{
		private StringBuilder mBuffer;

		public SpcfStringBuilder(string value)
		{
			mBuffer = new StringBuilder(value);
		}

		public SpcfStringBuilder Append(string value)
		{
			mBuffer.Append(value);
			return this;
		}

		/// <summary>
		/// Replaces every match of regex with replacement, in which "\x" gives x and "$n" gives
		/// the text of group n; any other character stands for itself.
		/// </summary>
		public SpcfStringBuilder ReplaceAll(string regex, string replacement)
		{
			string text = Regex.Replace(mBuffer.ToString(), regex, delegate(Match match)
			{
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < replacement.Length; i++)
				{
					char c = replacement[i];
					if (c == '\\' && i + 1 < replacement.Length)
					{
						result.Append(replacement[++i]);
					}
					else if (c == '$' && i + 1 < replacement.Length && char.IsDigit(replacement[i + 1]))
					{
						int group = replacement[++i] - '0';
						// Further digits belong to the number only while it names an existing group.
						while (i + 1 < replacement.Length && char.IsDigit(replacement[i + 1])
							&& group * 10 + (replacement[i + 1] - '0') < match.Groups.Count)
						{
							group = group * 10 + (replacement[++i] - '0');
						}
						result.Append(match.Groups[group].Value);
					}
					else
					{
						result.Append(c);
					}
				}
				return result.ToString();
			});
			mBuffer = new StringBuilder(text);
			return this;
		}

		public override string ToString()
		{
			return mBuffer.ToString();
		}
	}
}
