/*
 * Two extension helpers: the world-space Bounds of a RectTransform, and an in-place crop of a
 * texture to the smallest rectangle holding every pixel with alpha above zero.
 */
using System;
using UnityEngine;

namespace Alpha
{
	public static class APExtensions
	{
		public static Bounds GetBounds(this RectTransform rectTransform)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			Bounds bounds = new Bounds();
			// World corners come clockwise from bottom-left, so 0 and 2 are opposite corners.
			bounds.SetMinMax(corners[0], corners[2]);
			return bounds;
		}

		// crops the fully transparent borders away
		public static void Trim(this Texture2D texture)
		{
			Color[] pixels = texture.GetPixels();
			int minX = texture.width, minY = texture.height, maxX = -1, maxY = -1;
			for (int i = 0; i < pixels.Length; i++)
			{
				if (pixels[i].a > 0f)
				{
					// Pixels run row by row, so width 4 and index 9 give x 1, y 2.
					minX = Math.Min(minX, i % texture.width);
					maxX = Math.Max(maxX, i % texture.width);
					minY = Math.Min(minY, i / texture.width);
					maxY = Math.Max(maxY, i / texture.width);
				}
			}
			if (maxX < 0)
			{
				return;
			}
			Color[] cropped = texture.GetPixels(minX, minY, maxX - minX + 1, maxY - minY + 1);
			texture.Reinitialize(maxX - minX + 1, maxY - minY + 1);
			texture.SetPixels(cropped);
			texture.Apply();
		}
	}
}
