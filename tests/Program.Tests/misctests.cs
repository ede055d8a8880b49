using System;
using System.Reflection;
using RendaVel.Runtime.Drawing;
using UnityEngine;
using Xunit;

// RendaVel's UnityHelper (internal to the program, reached by reflection) copies pixels between Bitmap and Texture2D
public class misctests
{
	static object call(string name, params object[] args)
	{
		// The helper is looked up by name in the assembly that holds start.
		Type helper = typeof(start).Assembly.GetType("RendaVel.Runtime.UnityHelper");
		// Only public methods are listed. The first one whose name and parameter count match is
		// invoked, so overloads with the same count can't be told apart.
		foreach (MethodInfo m in helper.GetMethods())
			if (m.Name == name && m.GetParameters().Length == args.Length)
				return m.Invoke(null, args);
		throw new MissingMethodException(name);
	}

	[Fact]
	public void bitmap_to_texture_and_back_keeps_every_pixel()
	{
		Bitmap b = new Bitmap(2, 2);
		b.SetPixel(0, 0, RendaVel.Runtime.Drawing.Color.FromArgb(255, 200, 100, 50));
		b.SetPixel(1, 1, RendaVel.Runtime.Drawing.Color.FromArgb(128, 10, 20, 30));

		Texture2D t = (Texture2D)call("ToTexture2D", b);
		Assert.Equal(TextureFormat.ARGB32, t.format);
		// Bitmap rows go down, a texture's rows go up: the bitmap's top-left pixel is the texture's (0, 1)
		Assert.Equal(new Color32(200, 100, 50, 255), (Color32)t.GetPixel(0, 1));
		// The half alpha of 128 must survive the conversion as well.
		Assert.Equal(new Color32(10, 20, 30, 128), (Color32)t.GetPixel(1, 0));

		Bitmap back = (Bitmap)call("ToBitmap", t);
		for (int y = 0; y < 2; y++)
			for (int x = 0; x < 2; x++)
				Assert.Equal(b.GetPixel(x, y), back.GetPixel(x, y));
	}
}
