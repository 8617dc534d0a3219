/*
 * Holds a System.Drawing color paired with a name string, both set at construction and replaceable
 * through setters.
 */
using System.Drawing;

namespace App.Utilities
{
	internal class NamedColor
	{
		public NamedColor(Color color, string name)
		{
			this.SetColor(color);
			this.SetName(name);
		}

		public Color GetColor()
		{
			return this.color;
		}

		public void SetColor(Color value)
		{
			this.color = value;
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		private Color color;

		private string name;
	}
}
