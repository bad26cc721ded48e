using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alpha
{
	public static class Finder
	{
		public static List<T> GetLink<T>(Point startPoint, Func<Point, T> lookup, Func<T, T, bool> comparison)
		{
			List<T> list = new List<T>();
			Stack<T> stack = new Stack<T>();
			Dictionary<T, Point> dictionary = new Dictionary<T, Point>();

			Size[] array = new Size[]
			{
				new Size(-1, 0),
				new Size(1, 0),
				new Size(0, 1),
				new Size(0, -1),
			};

			T t = lookup(startPoint);
			stack.Push(t);
			dictionary.Add(t, startPoint);

			while (stack.Count > 0)
			{
				T t2 = stack.Pop();
				if (comparison(t2, t))
				{
					list.Add(t2);
					Point point = dictionary[t2];
					for (int i = 0; i < array.Length; i++)
					{
						Point point2 = point + array[i];
						T t3 = lookup(point2);
						if (t3 != null)
						{
							if (!list.Contains(t3))
							{
								if (!dictionary.ContainsKey(t3))
								{
									stack.Push(t3);
									dictionary.Add(t3, point2);
								}
							}
						}
					}
				}
			}
			return list;
		}
	}
}
