// Plays the game's part through the stand-in: loads the mod, prints its settings and edits them in the settings window.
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

var window = new Dialog_ModSettings(mod);
window.DoWindowContents();
PrintWindow();
window.Click("BluesMenuTextOption".Translate("BluesMenuTextThrow".Translate()));
window.Click("BluesOpOr".Translate());
PrintWindow();
window.Close();
foreach (string file in Directory.GetFiles(GenFilePaths.ConfigFolderPath)) Console.WriteLine($"\nSaved {Path.GetFileName(file)}:\n{File.ReadAllText(file)}");

void PrintWindow()
{
	Console.WriteLine("\nSettings window:");
	foreach (var (_, text, kind) in Widgets.drawn) Console.WriteLine($"  {kind}: {text}");
}
