/*
 * Lists every value an enum type declares, typed as that enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrino
{
	public static class EnumUtil
	{
		public static IEnumerable<T> GetValues<T>()
		{
			return Enum.GetValues(typeof(T)).Cast<T>();
		}
	}
}
