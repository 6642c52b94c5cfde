using System;
using System.IO;
using Lanes;

/// <summary>
/// The shipped content files (src/Content, copied beside the tests).
/// </summary>
static class ContentFiles
{
	public static string Read(string name)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content", name));
	}

	public static MetaContentParser Load()
	{
		Content.Parser = new MetaContentParser(Read("metagamecontent.tsv"));
		return Content.Parser;
	}
}
