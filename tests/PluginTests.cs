/*
 * Drives the plugin through the stub game: the static constructor enables the plugin and fires
 * OnModsInit, and the tests then build players with Shoot and sprites with Sprites before calling
 * the hooked game methods. The hooks, Options.isEnabled and MMF.cfgOldTongue are shared by all
 * tests, so WithOption puts an option back in a finally block. A rope keeps no positions until
 * Tongue.Shoot fills two, so a TotalPositions of 0 stands for no shot.
 */
using System.Reflection;
using System.Text.Json;
using BepInEx;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using tonguesforeveryslug;
using UnityEngine;
using Xunit;

namespace tests;

public class PluginTests
{
    private static readonly SlugcatStats.Name White = new("White");
    private static readonly SlugcatStats.Name Saint = MoreSlugcatsEnums.SlugcatStatsName.Saint;
    private static readonly SlugcatStats.Name Spear = MoreSlugcatsEnums.SlugcatStatsName.Spear;
    /// <summary>
    /// The ctor hook rewrites this for each Player built, so it holds the tongue of the last player
    /// constructed.
    /// </summary>
    private static Player.Tongue ownTongue;

    static PluginTests()
    {
        // Inside the plugin's hook: sees the tongue a player is born with.
        On.Player.ctor += (orig, self, abstractCreature, world) =>
        {
            orig(self, abstractCreature, world);
            ownTongue = self.tongue;
        };
        Type pluginType = typeof(Options).Assembly.GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null);
        pluginType.GetMethod("OnEnable").Invoke(Activator.CreateInstance(pluginType), null);
        // A static constructor runs once for the class, so the plugin's hooks are added once and
        // are in place before any test runs.
        new RainWorld().OnModsInit();
    }

    // In the air on the first frame of a jump press, after its class mechanics ran.
    private static Player Shoot(SlugcatStats.Name name, Action<Player> setup = null)
    {
        Player player = new(new AbstractCreature(name), new World()) { room = new Room() };
        player.input[0].jmp = true;
        // setup runs after the press is set, so a rule can add a blocking condition. input[1].jmp
        // stays false unless setup sets it, which makes the press new.
        setup?.Invoke(player);
        player.ClassMechanicsSaint();
        return player;
    }

    private static RoomCamera.SpriteLeaser Sprites(PlayerGraphics graphics)
    {
        RoomCamera.SpriteLeaser sLeaser = new();
        graphics.InitiateSprites(sLeaser, new RoomCamera());
        return sLeaser;
    }

    private static void AssertNear(Vector2 expected, Vector2 actual, float distance = 0.001f) => Assert.True(Vector2.Distance(expected, actual) < distance);

    /// <summary>
    /// Puts the option back to !value, so the option is expected to hold !value before the call;
    /// the finally restores it even when an assertion throws.
    /// </summary>
    private static void WithOption(Configurable<bool> option, bool value, Action action)
    {
        option.Value = value;
        try
        {
            action();
        }
        finally
        {
            option.Value = !value;
        }
    }

    [Fact]
    public void OnModsInitRegistersTheOptionsAndAddsTheHooksOnce()
    {
        // If a second OnModsInit added the hooks again, ColoredBodyPartList(White) would carry
        // "Tongue" twice, and Assert.Single with an expected value demands exactly one.
        new RainWorld().OnModsInit();
        string id = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "modinfo.json"))).RootElement.GetProperty("id").GetString();
        Assert.Same(Options.instance, MachineConnector.GetRegisteredOI(id));
        Assert.Single(PlayerGraphics.ColoredBodyPartList(White), "Tongue");
    }

    [Fact]
    public void TheRemixCheckBoxTurnsTheFeaturesOff()
    {
        Options.instance.Initialize();
        OpCheckBox checkBox = Assert.IsType<OpCheckBox>(Assert.Single(Options.instance.Tabs).items[0]);
        Assert.IsType<OpLabel>(Options.instance.Tabs[0].items[1]);
        WithOption(checkBox.cfgEntry, false, () =>
        {
            // The checkbox's cfgEntry is the same Configurable as Options.isEnabled, so setting
            // one is read through the other.
            Assert.False(Options.isEnabled.Value);
            Assert.Null(Shoot(White).tongue);
            Assert.DoesNotContain("Tongue", PlayerGraphics.ColoredBodyPartList(White));
        });
    }

    [Fact]
    public void EverySlugcatHasATongue()
    {
        Assert.NotNull(Shoot(White).tongue);
        Player saint = Shoot(Saint);
        Assert.Same(ownTongue, saint.tongue);
    }

    [Fact]
    public void AJumpPressInTheAirShootsForwardOrUp()
    {
        static Vector2 Aim(Player player) => (player.tongue.rope.GetPosition(1) - player.mainBodyChunk.pos).normalized;
        // While falling at (0, -5) and facing right, the expected aim is (1, 0.7) normalized,
        // about (0.819, 0.574). Adding (0, -0.2) gives (0.819, 0.374), which normalizes to about
        // (0.910, 0.415), and the result must be within 0.001.
        AssertNear((new Vector2(1f, 0.7f).normalized + new Vector2(0f, -0.2f)).normalized, Aim(Shoot(White, player => player.mainBodyChunk.vel = new Vector2(0f, -5f))));
        // While moving right with up held, the expected aim is (0.2, 1) normalized, about (0.196,
        // 0.981).
        AssertNear(new Vector2(0.2f, 1f).normalized, Aim(Shoot(White, player =>
        {
            player.mainBodyChunk.vel = new Vector2(5f, 0f);
            player.input[0].y = 1;
        })));
    }

    [Fact]
    public void NoShotOutsideTheRules()
    {
        Action<Player>[] rules =
        [
            player => player.input[1].jmp = true,
            player => player.input[0].pckp = true,
            player => player.canJump = 5,
            player => player.bodyMode = Player.BodyModeIndex.Crawl,
            player => player.animation = Player.AnimationIndex.HangFromBeam,
            player => player.bodyMode = Player.BodyModeIndex.Swimming,
            player => player.animation = Player.AnimationIndex.VineGrab,
            player => player.monkAscension = true,
            player => player.Consious = false,
        ];
        foreach (Action<Player> rule in rules)
        {
            // Each rule gets a new player, so each rule is the only blocker in its case.
            Assert.Equal(0, Shoot(White, rule).tongue.rope.TotalPositions);
        }
        WithOption(MMF.cfgOldTongue, true, () => Assert.Equal(0, Shoot(White).tongue.rope.TotalPositions));
        // Spear must still have a tongue object, or .rope would throw; it only must not shoot.
        Assert.Equal(0, Shoot(Spear).tongue.rope.TotalPositions);
    }

    [Fact]
    public void WithTheOptionOffSaintTongueCheckIsTheGamesOwn()
    {
        // jmp is cleared, so nothing shoots and the tongue stays Retracted, the Mode enum's
        // default value.
        Assert.True(Shoot(White, player => player.input[0].jmp = false).SaintTongueCheck());
        WithOption(Options.isEnabled, false, () =>
        {
            Assert.True(Shoot(Saint, player => player.input[0].jmp = false).SaintTongueCheck());
            // With the option off, White has no tongue. The game's own check fails its class test
            // first, so && never reads the null tongue.
            Assert.False(Shoot(White).SaintTongueCheck());
        });
    }

    [Fact]
    public void InitiateSpritesAddsTheTongueMeshForAllButSaintAndSpear()
    {
        PlayerGraphics graphics = new(Shoot(White));
        RoomCamera.SpriteLeaser sLeaser = Sprites(graphics);
        Assert.Equal(11, sLeaser.sprites.Length);
        TriangleMesh mesh = Assert.IsType<TriangleMesh>(sLeaser.sprites[10]);
        // MakeLongMesh gives segments * 4 vertices, so 76 vertices means 19 mesh segments along 20
        // rope segments.
        Assert.Equal(76, mesh.vertices.Length);
        Assert.Equal(new Color(1f, 0.5f, 0.50196f, 0.65098f), mesh.color);
        Assert.Equal(20, graphics.ropeSegments.Length);
        Assert.Equal(10, Sprites(new PlayerGraphics(Shoot(Saint))).sprites.Length);
        Assert.Equal(10, Sprites(new PlayerGraphics(Shoot(Spear))).sprites.Length);
    }

    [Fact]
    public void MSCUpdateAlignsTheSegmentsFromTipToBody()
    {
        Player player = Shoot(White);
        PlayerGraphics graphics = new(player);
        Sprites(graphics);
        graphics.MSCUpdate();
        float stretch = graphics.stretch;
        float stretchFac = graphics.RopeStretchFac;
        graphics.MSCUpdate();
        Assert.Equal(stretch, graphics.lastStretch);
        // Each MSCUpdate is expected to move stretch into lastStretch and set stretch to the
        // RopeStretchFac measured before the call. For end segments 100 units apart, that factor
        // is 1 / (1 + 100 / 100) = 0.5.
        Assert.Equal(stretchFac, graphics.stretch);
        AssertNear(player.tongue.rope.GetPosition(1), graphics.ropeSegments[0].pos);
        AssertNear(player.mainBodyChunk.pos, graphics.ropeSegments[^1].pos);
    }

    [Fact]
    public void DrawSpritesLaysTheMeshFromTheTipToSprite9WhileTheTongueIsOut()
    {
        Player player = Shoot(White);
        PlayerGraphics graphics = new(player);
        RoomCamera.SpriteLeaser sLeaser = Sprites(graphics);
        TriangleMesh mesh = (TriangleMesh)sLeaser.sprites[^1];
        Vector2 camPos = new(30f, 20f);
        graphics.MSCUpdate();
        // In the game's own DrawSprites, timeStacker 1 makes Lerp give drawPositions[0, 0], which
        // the constructor set to the body position. Sprite 9 therefore lands at (0, 0) - camPos =
        // (-30, -20) for a body at the origin.
        graphics.DrawSprites(sLeaser, new RoomCamera(), 1f, camPos);
        Assert.True(mesh.isVisible);
        AssertNear(graphics.ropeSegments[0].pos - camPos, (mesh.vertices[0] + mesh.vertices[1]) * 0.5f, 1.01f);
        // Pairs 70/71 and 74/75 end the last two four-vertex segments, which span 68 to 71 and 72
        // to 75; both pairs are expected on sprite 9.
        AssertNear(new Vector2(sLeaser.sprites[9].x, sLeaser.sprites[9].y), (mesh.vertices[70] + mesh.vertices[71]) * 0.5f);
        AssertNear(new Vector2(sLeaser.sprites[9].x, sLeaser.sprites[9].y), (mesh.vertices[74] + mesh.vertices[75]) * 0.5f);
        player.tongue.mode = Player.Tongue.Mode.Retracted;
        graphics.DrawSprites(sLeaser, new RoomCamera(), 1f, camPos);
        Assert.False(mesh.isVisible);
    }

    [Fact]
    public void TheTongueColourIsForAllButSaintAndSpear()
    {
        Assert.DoesNotContain("Tongue", PlayerGraphics.ColoredBodyPartList(Saint));
        Assert.DoesNotContain("Tongue", PlayerGraphics.ColoredBodyPartList(Spear));
    }
}
