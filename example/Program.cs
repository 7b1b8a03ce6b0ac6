// Plays the game's part through the stand-in: loads the mod and prints its settings.
using System.Reflection;
using Verse;

string root = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(root, "About", "About.xml"))) root = Path.GetDirectoryName(root)!;
GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "blues-example");
if (Directory.Exists(GenFilePaths.ConfigFolderPath)) Directory.Delete(GenFilePaths.ConfigFolderPath, true);

Mod mod = LoadedModManager.LoadMod(root).Single();
Console.WriteLine($"Settings entry: {mod.SettingsCategory()}");
foreach (FieldInfo field in mod.GetType().Assembly.GetType("Blues.ThrowSet")!.GetFields(BindingFlags.Public | BindingFlags.Static))
	Console.WriteLine($"  {field.Name} = {field.GetValue(null)}");
