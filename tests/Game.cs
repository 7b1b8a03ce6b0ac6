/*
 * Finds the mod folder by walking up from the test binaries to the one holding About/About.xml,
 * then loads the mod after writing its settings file into a temporary config folder.
 */
using Blues;
using Verse;
using Xunit;

// ThrowSet is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	static readonly string Root = FindRoot();

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "About", "About.xml"))) dir = Path.GetDirectoryName(dir)!;
		return dir;
	}

	public static BluesThrow Load(string settings = "<ModSettings />")
	{
		GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "blues-tests");
		Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
		// Passing null keeps whatever settings file an earlier test left there.
		if (settings != null) File.WriteAllText(Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_blues.carrypawns_ThrowSet.xml"), settings);
		return (BluesThrow)LoadedModManager.LoadMod(Root).Single();
	}
}
