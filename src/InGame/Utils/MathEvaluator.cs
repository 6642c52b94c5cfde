/*
 * A recursive descent parser. Evaluate strips spaces and calls Comparison, which calls Sum, which
 * calls Product, which calls Unary. All of them share one position index passed by ref, and each
 * advances it past what it consumed. A parenthesis recurses back to Comparison. Evaluate throws
 * FormatException if any text is left over.
 */
using System;
using System.Globalization;

namespace InGame.Utils
{
	/// <summary>
	/// Evaluates a numeric expression: numbers, parentheses, unary minus, * /, + -, and the
	/// comparisons &lt; &lt;= &gt; &gt;= == != that give 1 or 0, in that order of precedence.
	/// A name left in the expression reads as 0 (false). Example: "1*(0.35&lt;0.5)" gives 1.
	/// </summary>
	public static class MathEvaluator
	{
		public static double Evaluate(string expression)
		{
			// Only spaces are removed. A tab or other whitespace reaches the parser and ends in a
			// FormatException.
			string text = expression.Replace(" ", "");
			int position = 0;
			double value = Comparison(text, ref position);
			if (position != text.Length)
			{
				throw new FormatException("Unexpected text at " + position + " in " + expression);
			}
			return value;
		}

		static double Comparison(string text, ref int position)
		{
			double left = Sum(text, ref position);
			// Two-character operators are tried first so "<=" is not read as "<". Only one
			// comparison is taken per level, so "1<2<3" leaves "<3" unread and Evaluate throws.
			foreach (string op in new[] { "<=", ">=", "==", "!=", "<", ">" })
			{
				if (string.CompareOrdinal(text, position, op, 0, op.Length) == 0)
				{
					position += op.Length;
					double right = Sum(text, ref position);
					bool result = op == "<=" ? left <= right : op == ">=" ? left >= right : op == "==" ? left == right
						: op == "!=" ? left != right : op == "<" ? left < right : left > right;
					return result ? 1 : 0;
				}
			}
			return left;
		}

		static double Sum(string text, ref int position)
		{
			double value = Product(text, ref position);
			// Left-associative: "8-3-2" is read as (8-3)-2, which gives 3.
			while (position < text.Length && (text[position] == '+' || text[position] == '-'))
			{
				char op = text[position++];
				double right = Product(text, ref position);
				value = op == '+' ? value + right : value - right;
			}
			return value;
		}

		static double Product(string text, ref int position)
		{
			double value = Unary(text, ref position);
			while (position < text.Length && (text[position] == '*' || text[position] == '/'))
			{
				char op = text[position++];
				double right = Unary(text, ref position);
				// Division follows double arithmetic, so "1/0" gives infinity rather than an
				// exception.
				value = op == '*' ? value * right : value / right;
			}
			return value;
		}

		static double Unary(string text, ref int position)
		{
			if (position < text.Length && text[position] == '-')
			{
				position++;
				// Minus binds tighter than * and / and may repeat: "--2" gives 2.
				return -Unary(text, ref position);
			}
			if (position < text.Length && text[position] == '(')
			{
				position++;
				double value = Comparison(text, ref position);
				if (position >= text.Length || text[position] != ')')
				{
					throw new FormatException("Missing ) in " + text);
				}
				position++;
				return value;
			}
			int start = position;
			// A run of letters reads as 0 and stops at the first non-letter. So "a1" yields 0 with
			// "1" unread, which Evaluate rejects.
			while (position < text.Length && char.IsLetter(text[position]))
			{
				position++;
			}
			if (position > start)
			{
				return 0;
			}
			// Digits and dots are gathered without checking their form. "1.2.3" fails in
			// double.Parse, and "1e5" stops at the e and is rejected. An empty run, such as a
			// stray symbol, also makes double.Parse throw FormatException.
			while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
			{
				position++;
			}
			return double.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture);
		}
	}
}
