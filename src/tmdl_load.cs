using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Loads a .tml text model: lines "texture NAME" (optional), "v X Y Z", "t U V" (one per vertex,
/// or none), "f A B C" (0-based vertex indices); '#' starts a comment. Also holds the mesh
/// building shared with mmf_load.
/// </summary>
public static class tmdl_load
{
	/// <summary>
	/// Returns a new object named after the file with a MeshFilter; a MeshRenderer with the
	/// file's texture (from beside the file) when render; a MeshCollider when collider. A file
	/// that cannot be read or parsed throws an exception naming it.
	/// </summary>
	public static GameObject LoadTML(string file, bool collider = false, bool render = true)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		Texture2D texture;
		try
		{
			string textureName = string.Empty;
			string[] lines = File.ReadAllLines(file);
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n];
				int hash = line.IndexOf('#');
				if (hash >= 0)
					line = line.Substring(0, hash);
				line = line.Trim();
				string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0)
					continue;

				if (f[0] == "texture")
					textureName = line.Substring(f[0].Length).Trim();
				else if (f[0] == "v" && f.Length == 4)
					vertices.Add(new Vector3(ParseFloat(f[1]), ParseFloat(f[2]), ParseFloat(f[3])));
				else if (f[0] == "t" && f.Length == 3)
					uvs.Add(new Vector2(ParseFloat(f[1]), ParseFloat(f[2])));
				else if (f[0] == "f" && f.Length == 4)
				{
					triangles.Add(ParseInt(f[1]));
					triangles.Add(ParseInt(f[2]));
					triangles.Add(ParseInt(f[3]));
				}
				else
					throw new FormatException("line " + (n + 1) + " cannot be read: '" + line + "'");
			}
			Check(vertices, uvs, triangles);
			texture = LoadTexture(file, textureName, render);
		}
		catch (Exception e)
		{
			throw new Exception("Cannot load model " + file + ": " + e.Message, e);
		}
		return Build(file, vertices, uvs, triangles, texture, collider, render);
	}

	internal static float ParseFloat(string s)
	{
		return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	internal static int ParseInt(string s)
	{
		return int.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	/// <summary>Throws unless there is one uv per vertex (or none) and every index names a vertex.</summary>
	internal static void Check(List<Vector3> vertices, List<Vector2> uvs, List<int> triangles)
	{
		if (uvs.Count != 0 && uvs.Count != vertices.Count)
			throw new FormatException(uvs.Count + " texture coordinates for " + vertices.Count + " vertices");
		foreach (int index in triangles)
			if (index < 0 || index >= vertices.Count)
				throw new FormatException("vertex index " + index + " out of range (" + vertices.Count + " vertices)");
	}

	/// <summary>The named texture from the model's folder, or null when none is named or nothing is drawn.</summary>
	internal static Texture2D LoadTexture(string file, string textureName, bool render)
	{
		if (!render || textureName.Length == 0)
			return null;
		string dir = Path.GetDirectoryName(file);
		return TextureCache.Get(dir.Length > 0 ? dir + "/" + textureName : textureName);
	}

	internal static GameObject Build(string file, List<Vector3> vertices, List<Vector2> uvs, List<int> triangles, Texture2D texture, bool collider, bool render)
	{
		string name = Path.GetFileNameWithoutExtension(file);

		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.Count == vertices.Count ? uvs.ToArray() : new Vector2[vertices.Count];
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		GameObject model = new GameObject(name);
		model.AddComponent<MeshFilter>();
		model.GetComponent<MeshFilter>().sharedMesh = mesh;

		if (render)
		{
			model.AddComponent<MeshRenderer>();
			Material material = new Material(Shader.Find("Diffuse"));
			if (texture != null)
				material.mainTexture = texture;
			model.GetComponent<MeshRenderer>().sharedMaterial = material;
		}

		if (collider)
		{
			model.AddComponent<MeshCollider>();
			model.GetComponent<MeshCollider>().sharedMesh = mesh;
		}
		return model;
	}
}
