// The host's part: loads the plugin as BepInEx does, then plays the game's and the Remix menu's side.
using System.Reflection;
using System.Text.Json;
using BepInEx;
using Menu.Remix.MixedUI;

// The plugin type is the first one that carries BepInPlugin; First throws if the assembly has
// none.
Type pluginType = Assembly.Load("tonguesforeveryslug").GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null);
// OnEnable must run before OnModsInit, because Chain reads the hook list at the moment OnModsInit
// is called. GetMethod with no binding flags finds OnEnable only if it is public.
pluginType.GetMethod("OnEnable").Invoke(Activator.CreateInstance(pluginType), null);
new RainWorld().OnModsInit();

string id = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "modinfo.json"))).RootElement.GetProperty("id").GetString();
// The stub's registry is a dictionary, so this throws if nothing was registered under the id read
// from modinfo.json.
OptionInterface options = MachineConnector.GetRegisteredOI(id);
options.Initialize();
foreach (UIelement item in options.Tabs[0].items)
{
    if (item is OpCheckBox checkBox)
    {
        // Any "off" argument unchecks every checkbox; without one, they are all set true.
        checkBox.cfgEntry.Value = !args.Contains("off");
        Console.WriteLine($"checkbox {checkBox.cfgEntry.key}: {checkBox.cfgEntry.Value}");
    }
    else
    {
        // Every item that is not a checkbox is taken to be a label, so any other element type
        // throws here.
        Console.WriteLine($"label: {((OpLabel)item).text}");
    }
}

foreach (string name in args.Where(arg => arg != "off"))
{
    Player player = new(new AbstractCreature(new SlugcatStats.Name(name)), new World()) { room = new Room() };
    PlayerGraphics graphics = new(player);
    RoomCamera.SpriteLeaser sLeaser = new();
    graphics.InitiateSprites(sLeaser, new RoomCamera());
    Console.WriteLine($"{name}: has a tongue: {player.tongue != null}");
    Console.WriteLine($"{name}: {sLeaser.sprites.Length} sprites, the last a {sLeaser.sprites[^1].GetType().Name}");
    Console.WriteLine($"{name}: colours: {string.Join(", ", PlayerGraphics.ColoredBodyPartList(player.SlugCatClass))}");

    // input[1].jmp stays false, so this is a new press. For example, "Saint White off" checks two
    // slugcats with the option off.
    player.input[0].jmp = true;
    player.ClassMechanicsSaint();
    graphics.MSCUpdate();
    graphics.DrawSprites(sLeaser, new RoomCamera(), 1f, default);
    Console.WriteLine($"{name}: tongue: {player.tongue?.mode.ToString() ?? "none"}");
    if (sLeaser.sprites[^1] is TriangleMesh mesh)
    {
        Console.WriteLine($"{name}: tongue sprite visible: {mesh.isVisible}");
        Console.WriteLine($"{name}: tongue vertices from {mesh.vertices[0].x:0.#}, {mesh.vertices[0].y:0.#} to {mesh.vertices[^1].x:0.#}, {mesh.vertices[^1].y:0.#}");
    }
}
