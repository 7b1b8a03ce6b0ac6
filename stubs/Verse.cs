// Stand-in for RimWorld (namespace Verse): only the members the mod, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse;
public class Def
{
	public string defName;
}

public class JobDef : Def
{
	public Type driverClass;
	public bool playerInterruptible = true;
}

public class PawnCapacityDef : Def { }

public class ModContentPack(string rootDir)
{
	private readonly XElement about = XDocument.Load(Path.Combine(rootDir, "About", "About.xml")).Root;
	public string PackageId => (string)about.Element("packageId");
}

public static class LoadedModManager
{
	private static readonly Dictionary<string, Def> defs = new Dictionary<string, Def>();

	public static List<Mod> LoadMod(string rootDir)
	{
		var pack = new ModContentPack(rootDir);
		foreach (string file in Files(rootDir, "Languages/English/Keyed", "*.xml"))
			foreach (XElement e in XDocument.Load(file).Root.Elements()) Translator.keyed[e.Name.LocalName] = e.Value;
		List<Type> types = Files(rootDir, "Assemblies", "*.dll").SelectMany(f => LoadAssembly(f).GetTypes()).ToList();
		List<Type> defTypes = types.Concat(typeof(Def).Assembly.GetTypes()).ToList();
		foreach (string file in Files(rootDir, "Defs", "*.xml"))
			foreach (XElement e in XDocument.Load(file).Root.Elements())
			{
				Def def = ParseDef(e, defTypes);
				defs[def.defName] = def;
			}
		foreach (Type t in types.Where(t => t.IsDefined(typeof(DefOfAttribute), false)))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
				f.SetValue(null, defs.TryGetValue(f.Name, out Def def) && f.FieldType.IsInstanceOfType(def) ? def : null);
		foreach (Type t in types.Where(t => !t.IsAbstract && typeof(FloatMenuOptionProvider).IsAssignableFrom(t)))
			FloatMenuMakerMap.providers[t] = (FloatMenuOptionProvider)Activator.CreateInstance(t);
		return types.Where(t => !t.IsAbstract && typeof(Mod).IsAssignableFrom(t)).Select(t => (Mod)Activator.CreateInstance(t, pack)).ToList();
	}

	private static string[] Files(string root, string folder, string pattern)
	{
		string dir = Path.Combine(root, folder);
		return Directory.Exists(dir) ? Directory.GetFiles(dir, pattern, SearchOption.AllDirectories) : new string[0];
	}

	private static Assembly LoadAssembly(string path)
	{
		string name = AssemblyName.GetAssemblyName(path).Name;
		return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.LoadFrom(path);
	}

	private static Def ParseDef(XElement e, List<Type> types)
	{
		Type type = types.First(t => t.Name == e.Name.LocalName && typeof(Def).IsAssignableFrom(t));
		var def = (Def)Activator.CreateInstance(type);
		foreach (XElement value in e.Elements())
		{
			FieldInfo f = type.GetField(value.Name.LocalName);
			f.SetValue(def, f.FieldType == typeof(Type) ? types.First(t => t.FullName == value.Value) : Convert.ChangeType(value.Value, f.FieldType, CultureInfo.InvariantCulture));
		}
		return def;
	}
}

public abstract class Mod(ModContentPack content)
{
	private ModSettings modSettings;

	public ModContentPack Content => content;

	public T GetSettings<T>() where T : ModSettings, new()
	{
		if (modSettings == null)
		{
			modSettings = new T { Mod = this };
			Scribe.Load(modSettings);
		}
		return (T)modSettings;
	}

	public void WriteSettings() => modSettings?.Write();

	public virtual string SettingsCategory() => "";

	public virtual void DoSettingsWindowContents(Rect inRect) { }
}

public abstract class ModSettings
{
	public Mod Mod;

	public virtual void ExposeData() { }

	public void Write() => Scribe.Save(this);

	internal string FilePath => Path.Combine(GenFilePaths.ConfigFolderPath, $"Mod_{Mod.Content.PackageId}_{GetType().Name}.xml");
}

public static class GenFilePaths
{
	public static string ConfigFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RimWorldStandIn", "Config");
}

public enum LoadSaveMode { Inactive, Saving, LoadingVars }

public static class Scribe
{
	public static LoadSaveMode mode;
	internal static XElement node;

	internal static void Load(ModSettings settings)
	{
		if (!File.Exists(settings.FilePath)) return;
		node = XDocument.Load(settings.FilePath).Root;
		Expose(settings, LoadSaveMode.LoadingVars);
	}

	internal static void Save(ModSettings settings)
	{
		node = new XElement("ModSettings");
		Expose(settings, LoadSaveMode.Saving);
		Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
		node.Save(settings.FilePath);
	}

	private static void Expose(ModSettings settings, LoadSaveMode m)
	{
		mode = m;
		try { settings.ExposeData(); }
		finally { mode = LoadSaveMode.Inactive; }
	}
}

public static class Scribe_Values
{
	public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
	{
		if (Scribe.mode == LoadSaveMode.Saving) Scribe.node.Add(new XElement(label, value));
		else if (Scribe.mode == LoadSaveMode.LoadingVars)
		{
			XElement e = Scribe.node.Element(label);
			value = e == null ? defaultValue : (T)Convert.ChangeType(e.Value, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}

public readonly struct TaggedString(string text)
{
	public static implicit operator string(TaggedString s) => s.ToString();

	public override string ToString() => text;
}

public static class Translator
{
	public static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();

	public static TaggedString Translate(this string key, params object[] args)
	{
		string text = keyed.TryGetValue(key, out string found) ? found : key;
		for (int i = 0; i < args.Length; i++) text = text.Replace("{" + i + "}", args[i]?.ToString());
		return new TaggedString(text);
	}
}

public static class Widgets
{
	public static readonly List<(Rect rect, string text, string kind)> drawn = new List<(Rect, string, string)>();

	public static (float x, float y)? click;

	private static bool Draw(Rect rect, string text, string kind)
	{
		drawn.Add((rect, text, kind));
		// Clicks come from the click field, which Dialog_ModSettings.Click sets, not from Unity
		// input events; the first widget drawn under the point takes the click and clears it, so
		// no later widget in the same pass responds.
		if (!(click is (float x, float y)) || !rect.Contains(x, y)) return false;
		click = null;
		return true;
	}

	public static void Label(Rect rect, string label) => drawn.Add((rect, label, "label"));

	/// <summary>
	/// drawBackground is ignored here; RimWorld leaves out the button background when it is false.
	/// </summary>
	public static bool ButtonText(Rect rect, string label, bool drawBackground = true) => Draw(rect, label, "button");

	public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn)
	{
		if (Draw(rect, label, checkOn ? "checkbox on" : "checkbox off")) checkOn = !checkOn;
	}

	public static float HorizontalSlider(Rect rect, float value, float min, float max)
	{
		(float x, float y)? at = click;
		if (!Draw(rect, value.ToString("0"), "slider")) return value;
		return Math.Min(max, Math.Max(min, min + (at.Value.x - rect.x) / rect.width * (max - min)));
	}
}

public static class TooltipHandler
{
	public static void TipRegion(Rect rect, string tip) => Widgets.drawn.Add((rect, tip, "tooltip"));
}

public static class GenUI
{
	public static Rect ContractedBy(this Rect r, float margin) => new Rect(r.x + margin, r.y + margin, r.width - 2 * margin, r.height - 2 * margin);

	public static Rect LeftPart(this Rect r, float pct) => new Rect(r.x, r.y, r.width * pct, r.height);
}

public class Listing_Standard
{
	private Rect area;
	private float curY;

	public void Begin(Rect rect)
	{
		area = rect;
		curY = rect.y;
	}

	public void End() { }

	public Rect GetRect(float height)
	{
		var rect = new Rect(area.x, curY, area.width, height);
		curY += height;
		return rect;
	}

	public void Gap(float gapHeight = 12f) => curY += gapHeight;

	public void GapLine(float gapHeight = 12f) => Gap(gapHeight);

	public void Label(string label) => Widgets.Label(GetRect(24f), label);

	public void CheckboxLabeled(string label, ref bool checkOn, string tooltip = null)
	{
		Rect rect = GetRect(24f);
		Widgets.CheckboxLabeled(rect, label, ref checkOn);
		if (tooltip != null) TooltipHandler.TipRegion(rect, tooltip);
	}
}

public class Dialog_ModSettings(Mod mod)
{
	public void DoWindowContents()
	{
		Widgets.drawn.Clear();
		mod.DoSettingsWindowContents(new Rect(0f, 0f, 900f, 700f));
		Widgets.click = null;
	}

	public void Click(string text, float atX = .5f)
	{
		Rect r = Widgets.drawn.First(d => d.text == text).rect;
		Widgets.click = (r.x + r.width * atX, r.y + r.height / 2);
		DoWindowContents();
		// RimWorld's Dialog_ModSettings has no Click; here the first pass hands the click to the
		// widget under it, and the second pass redraws so that Widgets.drawn shows the changed
		// values.
		DoWindowContents();
	}

	public void Close() => mod.WriteSettings();
}

public record struct IntVec3(int x, int y, int z)
{
	public override string ToString() => $"({x}, {z})";
}

public static class GenGrid
{
	public static bool InBounds(this IntVec3 c, Map map) => c.x >= 0 && c.z >= 0 && c.x < map.sizeX && c.z < map.sizeZ;

	/// <summary>
	/// Only walls block a cell here; RimWorld also counts impassable buildings and terrain.
	/// </summary>
	public static bool Walkable(this IntVec3 c, Map map) => c.InBounds(map) && !map.walls.Contains(c);
}

public class Map(int sizeX, int sizeZ)
{
	public readonly int sizeX = sizeX, sizeZ = sizeZ;
	public readonly HashSet<IntVec3> walls = new HashSet<IntVec3>();
	public readonly List<Thing> things = new List<Thing>();
	public readonly Dictionary<Thing, Pawn> reservations = new Dictionary<Thing, Pawn>();

	public IEnumerable<Pawn> Pawns => things.OfType<Pawn>();

	public void Tick()
	{
		foreach (Pawn p in Pawns.ToList()) p.jobs.JobTrackerTick();
	}
}

public class Thing
{
	public IntVec3 Position;
	public Map Map;
	public Faction Faction;
	public string LabelShort;
	public bool Destroyed;

	public bool Spawned => Map != null;

	public void DeSpawn()
	{
		Map.things.Remove(this);
		Map = null;
	}
}

public static class GenSpawn
{
	public static Thing Spawn(Thing thing, IntVec3 cell, Map map)
	{
		thing.Position = cell;
		thing.Map = map;
		map.things.Add(thing);
		return thing;
	}
}

public enum Gender { None, Male, Female }

public enum Danger { Deadly }

public enum ThingPlaceMode { Direct }

public class Pawn : Thing
{
	public bool animal, wildMan, slave, Dead, Downed, asleep, Drafted;
	public Gender gender;
	public Pawn_HealthTracker health = new Pawn_HealthTracker();
	public Pawn_TrainingTracker training = new Pawn_TrainingTracker();
	public Pawn_RelationsTracker relations = new Pawn_RelationsTracker();
	public readonly Pawn_JobTracker jobs;
	public readonly Pawn_CarryTracker carryTracker;
	public readonly Pawn_PathFollower pather;

	public Pawn()
	{
		jobs = new Pawn_JobTracker(this);
		carryTracker = new Pawn_CarryTracker(this);
		pather = new Pawn_PathFollower(this);
	}

	public bool IsColonist => Faction == Faction.OfPlayer && !animal && !slave;

	public bool IsSlaveOfColony => Faction == Faction.OfPlayer && slave;

	public bool DeadOrDowned => Dead || Downed;
}

public class Pawn_HealthTracker
{
	public PawnCapacitiesHandler capacities = new PawnCapacitiesHandler();
}

public class PawnCapacitiesHandler
{
	public readonly Dictionary<PawnCapacityDef, float> levels = new Dictionary<PawnCapacityDef, float>();

	/// <summary>
	/// A capacity with no entry in levels reads as full, 1, here; RimWorld works the level out from
	/// the pawn's health.
	/// </summary>
	public float GetLevel(PawnCapacityDef capacity) => levels.TryGetValue(capacity, out float level) ? level : 1f;
}

public class Pawn_CarryTracker(Pawn pawn)
{
	public Thing CarriedThing;

	public bool TryStartCarry(Thing thing)
	{
		if (CarriedThing != null || thing == null || !thing.Spawned) return false;
		thing.DeSpawn();
		CarriedThing = thing;
		return true;
	}

	public bool TryDropCarriedThing(IntVec3 cell, ThingPlaceMode mode, out Thing resultingThing, Action<Thing, int> placedAction = null)
	{
		resultingThing = CarriedThing;
		if (resultingThing == null) return false;
		GenSpawn.Spawn(resultingThing, cell, pawn.Map);
		CarriedThing = null;
		placedAction?.Invoke(resultingThing, 1);
		return true;
	}
}

public readonly struct LocalTargetInfo(Thing thing, IntVec3 cell)
{
	public Thing Thing => thing;

	public IntVec3 Cell => Thing?.Position ?? cell;

	public static implicit operator LocalTargetInfo(Thing thing) => new LocalTargetInfo(thing, default);

	public static implicit operator LocalTargetInfo(IntVec3 cell) => new LocalTargetInfo(null, cell);
}

public record struct TargetInfo(IntVec3 Cell, Map Map);

public class TargetingParameters
{
	public bool canTargetLocations;
	public Predicate<TargetInfo> validator;
}

public enum MenuOptionPriority { Default, GoHere }

public class FloatMenuOption(string label, Action action, MenuOptionPriority priority = MenuOptionPriority.Default)
{
	public string Label = label;
	public MenuOptionPriority Priority = priority;
	public bool Disabled;

	public void Chosen()
	{
		if (!Disabled) action?.Invoke();
	}
}

public static class Find
{
	public static readonly Targeter Targeter = new Targeter();
}
