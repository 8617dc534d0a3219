/*
 * Tests whether every character is a digit or a period, so empty strings and input like 1.2.3
 * pass.
 */
namespace App.Utilities
{
	public static class StringExtensions
	{
		public static bool IsNumeric(this string value)
		{
			string text = value;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				bool flag = !char.IsDigit(c) && c != '.';
				if (flag)
				{
					return false;
				}
			}
			return true;
		}
	}
}
