// Stand-in for the Prime31 plug-ins' Utils: logObject prints an object, a list item by item.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class Utils
	{
		public static void logObject(object obj)
		{
			IEnumerable vItems = obj as IEnumerable;
			if (vItems == null || obj is string)
			{
				Debug.Log(obj);
				return;
			}
			List<string> vTexts = new List<string>();
			foreach (object o in vItems)
				vTexts.Add(o == null ? "null" : o.ToString());
			Debug.Log("[" + string.Join(", ", vTexts) + "]");
		}
	}
}
