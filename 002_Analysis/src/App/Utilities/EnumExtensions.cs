/*
 * Looks up an enum member's DescriptionAttribute text by reflection, returning null if nothing
 * matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace App.Utilities
{
	public static class EnumExtensions
	{
		public static string GetDescription(this Enum value)
		{
			Type type = value.GetType();
			// GetName yields null for values with no declared member, such as combined flags, so
			// those fall through to null.
			string name = Enum.GetName(type, value);
			bool flag = name != null;
			if (flag)
			{
				FieldInfo field = type.GetField(name);
				bool flag2 = field != null;
				if (flag2)
				{
					DescriptionAttribute descriptionAttribute;
					DescriptionAttribute descriptionAttribute2 = (descriptionAttribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute);
					bool flag3 = descriptionAttribute2 != null;
					if (flag3)
					{
						return descriptionAttribute.Description;
					}
				}
			}
			return null;
		}
	}
}
