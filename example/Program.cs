// Plays the game's part through the stand-in: loads the mod, prints its settings, edits them in the settings window, right-clicks pawns on a map and carries Bob.
using System.Reflection;
using RimWorld;
using Verse;

string root = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(root, "About", "About.xml"))) root = Path.GetDirectoryName(root)!;
GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "blues-example");
if (Directory.Exists(GenFilePaths.ConfigFolderPath)) Directory.Delete(GenFilePaths.ConfigFolderPath, true);

// Single throws unless the mod's assemblies give exactly one concrete Mod subclass.
Mod mod = LoadedModManager.LoadMod(root).Single();
Console.WriteLine($"Settings entry: {mod.SettingsCategory()}");
foreach (FieldInfo field in mod.GetType().Assembly.GetType("Blues.ThrowSet")!.GetFields(BindingFlags.Public | BindingFlags.Static))
	Console.WriteLine($"  {field.Name} = {field.GetValue(null)}");

var window = new Dialog_ModSettings(mod);
// This first draw fills Widgets.drawn, which Click searches for a control with the given text.
window.DoWindowContents();
PrintWindow();
window.Click("BluesMenuTextOption".Translate("BluesMenuTextThrow".Translate()));
window.Click("BluesOpOr".Translate());
PrintWindow();
window.Close();
foreach (string file in Directory.GetFiles(GenFilePaths.ConfigFolderPath)) Console.WriteLine($"\nSaved {Path.GetFileName(file)}:\n{File.ReadAllText(file)}");

// A 12x8 map split by a wall at x=6 with a gap at the top; Eve lies walled in.
var map = new Map(12, 8);
for (int z = 0; z < 6; z++) map.walls.Add(new IntVec3(6, 0, z));
// Skipping only (9, 4) builds a 3x3 block of wall with Eve's cell open in its middle.
for (int x = 8; x <= 10; x++) for (int z = 3; z <= 5; z++) if (x != 9 || z != 4) map.walls.Add(new IntVec3(x, 0, z));
Pawn ann = Spawn(new Pawn { LabelShort = "Ann", Faction = Faction.OfPlayer, gender = Gender.Female }, 1, 1);
Pawn bob = Spawn(new Pawn { LabelShort = "Bob", gender = Gender.Male, Downed = true }, 3, 3);
Spawn(new Pawn { LabelShort = "Dan", gender = Gender.Male }, 4, 1).relations.opinions[ann] = -20;
Spawn(new Pawn { LabelShort = "Eve", gender = Gender.Female, Downed = true }, 9, 4);
Spawn(new Pawn { LabelShort = "Rex", animal = true, Faction = Faction.OfPlayer }, 2, 5);

Console.WriteLine("\nRight-click with Ann selected:");
foreach (Pawn target in map.Pawns.Where(p => p != ann))
{
	List<FloatMenuOption> options = FloatMenuMakerMap.GetOptions(new List<Pawn> { ann }, target.Position);
	Console.WriteLine($"  {target.LabelShort}: " + (options.Any() ? string.Join("; ", options.Select(o => o.Label + (o.Disabled ? " (disabled)" : ""))) : "no option"));
}

FloatMenuMakerMap.GetOptions(new List<Pawn> { ann }, bob.Position).Single().Chosen();
// (6, 2) is in the wall and (10, 1) is open floor beyond it; a refused click keeps the targeting
// action waiting, while an accepted one clears it.
foreach (var cell in new[] { new IntVec3(6, 0, 2), new IntVec3(10, 0, 1) })
	Console.WriteLine($"\nClicked {cell}: " + (Find.Targeter.ClickCell(cell) ? "accepted" : "refused"));
string last = "";
// Stops when Ann's job ends or after 100 ticks; a tick is printed only when the positions differ
// from the previous tick.
for (int tick = 1; tick <= 100 && ann.jobs.curJob != null; tick++)
{
	map.Tick();
	string now = $"Ann {ann.Position}, Bob " + (bob.Spawned ? bob.Position.ToString() : "carried");
	if (now != last) Console.WriteLine($"  tick {tick}: {now}");
	last = now;
}
Console.WriteLine($"Bob lies at {bob.Position}; Ann carries {ann.carryTracker.CarriedThing?.LabelShort ?? "nothing"}.");

Pawn Spawn(Pawn pawn, int x, int z) => (Pawn)GenSpawn.Spawn(pawn, new IntVec3(x, 0, z), map);

void PrintWindow()
{
	Console.WriteLine("\nSettings window:");
	foreach (var (_, text, kind) in Widgets.drawn) Console.WriteLine($"  {kind}: {text}");
}
