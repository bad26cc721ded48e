/*
 * Collects the four-way connected region around a start point whose items match the start item,
 * using a stack-based flood fill. The lookup maps a point to its item, with null meaning nothing
 * there, and comparison decides which items join the region.
 */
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
			List<T> link = new List<T>();
			Stack<T> stack = new Stack<T>();
			// Records each item's point and doubles as the visited set, so every item is pushed at
			// most once; items must therefore be distinct dictionary keys.
			Dictionary<T, Point> points = new Dictionary<T, Point>();

			Size[] directions = new Size[]
			{
				new Size(-1, 0),
				new Size(1, 0),
				new Size(0, 1),
				new Size(0, -1),
			};

			T start = lookup(startPoint);
			stack.Push(start);
			points.Add(start, startPoint);

			while (stack.Count > 0)
			{
				T current = stack.Pop();
				if (comparison(current, start))
				{
					link.Add(current);
					Point point = points[current];
					for (int i = 0; i < directions.Length; i++)
					{
						Point neighborPoint = point + directions[i];
						T neighbor = lookup(neighborPoint);
						if (neighbor != null)
						{
							if (!link.Contains(neighbor))
							{
								if (!points.ContainsKey(neighbor))
								{
									stack.Push(neighbor);
									points.Add(neighbor, neighborPoint);
								}
							}
						}
					}
				}
			}
			return link;
		}
	}
}
