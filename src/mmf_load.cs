using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Loads a .mmf text model: the first line is the texture name (may be empty), then one
/// "x,y,z,u,v" line a vertex, a line "-", then one "a,b,c" line a triangle (0-based vertex
/// indices). Blank lines are skipped. Builds the object as tmdl_load.LoadTML does.
/// </summary>
public static class mmf_load
{
	public static GameObject LoadMMF(string file, bool collider = false, bool render = true)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		Texture2D texture;
		try
		{
			string[] lines = File.ReadAllLines(file);
			if (lines.Length == 0)
				throw new FormatException("the file is empty");

			bool inTriangles = false;
			for (int n = 1; n < lines.Length; n++)
			{
				string line = lines[n].Trim();
				if (line.Length == 0)
					continue;
				if (!inTriangles && line == "-")
				{
					inTriangles = true;
					continue;
				}

				string[] f = line.Split(',');
				if (!inTriangles && f.Length == 5)
				{
					vertices.Add(new Vector3(tmdl_load.ParseFloat(f[0]), tmdl_load.ParseFloat(f[1]), tmdl_load.ParseFloat(f[2])));
					uvs.Add(new Vector2(tmdl_load.ParseFloat(f[3]), tmdl_load.ParseFloat(f[4])));
				}
				else if (inTriangles && f.Length == 3)
				{
					triangles.Add(tmdl_load.ParseInt(f[0]));
					triangles.Add(tmdl_load.ParseInt(f[1]));
					triangles.Add(tmdl_load.ParseInt(f[2]));
				}
				else
					throw new FormatException("line " + (n + 1) + " cannot be read: '" + line + "'");
			}
			if (!inTriangles)
				throw new FormatException("no '-' line before the triangles");

			tmdl_load.Check(vertices, uvs, triangles);
			texture = tmdl_load.LoadTexture(file, lines[0].Trim(), render);
		}
		catch (Exception e)
		{
			throw new Exception("Cannot load model " + file + ": " + e.Message, e);
		}
		return tmdl_load.Build(file, vertices, uvs, triangles, texture, collider, render);
	}
}
