// Stand-in for the Godot engine: printing, and loading resources from the project folder (the
// one that holds project.godot). Scenes come from the stand-in scenes in Scenes.cs.
using System;
using System.IO;

namespace Godot
{
	public class Resource : GodotObject { }

	public class Texture2D : Resource { }

	public class LabelSettings : Resource { }

	public class PackedScene : Resource
	{
		internal Func<Node> build;

		public Node Instantiate() => build();
	}

	public static class ResourceLoader
	{
		private static readonly string projectFolder = FindProjectFolder(AppContext.BaseDirectory);

		private static string FindProjectFolder(string folder) =>
			folder == null || File.Exists(Path.Combine(folder, "project.godot")) ? folder : FindProjectFolder(Path.GetDirectoryName(folder));

		public static Resource Load(string path)
		{
			string file = path.StartsWith("res://") ? path.Substring("res://".Length) : path;
			if (Scenes.Build.TryGetValue(file, out Func<Node> build))
			{
				return new PackedScene { build = build };
			}
			if (projectFolder != null && File.Exists(Path.Combine(projectFolder, file)))
			{
				// Any existing .tres file loads as an empty LabelSettings and any PNG as an empty
				// Texture2D; Godot loads whatever resource the file holds.
				if (file.EndsWith(".tres"))
				{
					return new LabelSettings();
				}
				if (file.EndsWith(".PNG", StringComparison.OrdinalIgnoreCase))
				{
					return new Texture2D();
				}
			}
			Console.Error.WriteLine($"ERROR: Cannot load resource '{path}'.");
			return null;
		}
	}

	public static class GD
	{
		public static Resource Load(string path) => ResourceLoader.Load(path);

		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
	}
}
