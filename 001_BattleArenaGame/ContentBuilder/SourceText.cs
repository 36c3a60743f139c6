using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// The lines of a plain-text content source: blank lines and lines starting with '#' are skipped,
	/// every other line is trimmed.
	/// </summary>
	public sealed class SourceText
	{
		public string Path { get; }
		public List<string> Lines { get; }

		public SourceText(string path)
		{
			Path = path;
			Lines = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
		}

		/// <summary>Value of the first line "key value...", or <paramref name="fallback"/>.</summary>
		public string Get(string key, string fallback = null)
		{
			foreach (var line in Lines)
			{
				var (k, v) = Split(line);
				if (k == key)
					return v;
			}
			if (fallback == null)
				throw new FormatException($"{Path}: missing '{key}'");
			return fallback;
		}

		public int GetInt(string key, int? fallback = null) => Int(Get(key, fallback?.ToString(CultureInfo.InvariantCulture)));

		public IEnumerable<string> All(string key) => Lines.Select(Split).Where(p => p.Item1 == key).Select(p => p.Item2);

		public static (string, string) Split(string line)
		{
			int space = line.IndexOfAny(new[] { ' ', '\t' });
			return space < 0 ? (line, string.Empty) : (line.Substring(0, space), line.Substring(space + 1).Trim());
		}

		public static string[] Words(string text) => text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		public static int Int(string text) => int.Parse(text, CultureInfo.InvariantCulture);
		public static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);
	}
}
