// Stand-in for the game's own classes: each hooked method runs its own plain body through its hooks.
using Menu.Remix.MixedUI;
using MonoMod.RuntimeDetour;
using MoreSlugcats;
using UnityEngine;

public class RainWorld
{
    public void OnModsInit() => HookEndpointManager.Chain<On.RainWorld.orig_OnModsInit>(self => { })(this);
}

public static class MachineConnector
{
    private static readonly Dictionary<string, OptionInterface> registered = [];

    public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;

    public static OptionInterface GetRegisteredOI(string modID) => registered[modID];
}

public class OptionInterface
{
    public ConfigHolder config = new();
    public OpTab[] Tabs;

    public virtual void Initialize()
    {
    }

    public class ConfigHolder
    {
        public Configurable<T> Bind<T>(string key, T defaultValue) => new(key, defaultValue);
    }
}

public class Configurable<T>(string key, T defaultValue)
{
    public string key = key;
    public T Value = defaultValue;
}

public static class MMF
{
    public static Configurable<bool> cfgOldTongue = new("cfgOldTongue", false);
}

public class SlugcatStats
{
    public record Name(string value);
}

public class AbstractCreature(SlugcatStats.Name slugcatClass)
{
    public SlugcatStats.Name slugcatClass = slugcatClass;
}

public class World
{
}

public class Room
{
}

public class BodyChunk
{
    public Vector2 pos;
    public Vector2 vel;
}

public class Rope
{
    public List<Vector2> positions = [];

    public int TotalPositions => positions.Count;

    public Vector2 GetPosition(int index) => positions[index];
}

public class Player
{
    public bool Consious = true;
    public SlugcatStats.Name SlugCatClass;
    public Tongue tongue;
    public BodyModeIndex bodyMode;
    public bool corridorDrop;
    public AnimationIndex animation;
    public bool monkAscension;
    public InputPackage[] input = new InputPackage[2];
    public int canJump;
    public int flipDirection = 1;
    public BodyChunk mainBodyChunk = new();
    public Room room;

    public Player(AbstractCreature abstractCreature, World world)
    {
        HookEndpointManager.Chain<On.Player.orig_ctor>(OwnCtor)(this, abstractCreature, world);
    }

    public bool SaintTongueCheck() => HookEndpointManager.Chain<On.Player.orig_SaintTongueCheck>(OwnSaintTongueCheck)(this);

    public void ClassMechanicsSaint() => HookEndpointManager.Chain<On.Player.orig_ClassMechanicsSaint>(OwnClassMechanicsSaint)(this);

    private static void OwnCtor(Player self, AbstractCreature abstractCreature, World world)
    {
        self.SlugCatClass = abstractCreature.slugcatClass;
        if (self.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Saint)
        {
            self.tongue = new Tongue(self, 0);
        }
    }

    private static bool OwnSaintTongueCheck(Player self) => self.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Saint && self.tongue.mode == Tongue.Mode.Retracted;

    private static void OwnClassMechanicsSaint(Player self)
    {
        // The game's ClassMechanicsSaint weighs more conditions before a shot and also runs
        // Saint's other mechanics. This stub shoots on any new jump press that passes the class
        // test and SaintTongueCheck.
        if (self.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Saint && self.input[0].jmp && !self.input[1].jmp && self.SaintTongueCheck())
        {
            self.tongue.Shoot(new Vector2(self.flipDirection, 0.7f).normalized);
        }
    }

    public enum BodyModeIndex
    {
        Default,
        Crawl,
        CorridorClimb,
        ClimbIntoShortCut,
        WallClimb,
        Swimming
    }

    public enum AnimationIndex
    {
        None,
        ClimbOnBeam,
        HangFromBeam,
        AntlerClimb,
        VineGrab,
        ZeroGPoleGrab
    }

    public struct InputPackage
    {
        public bool jmp;
        public bool pckp;
        public int y;
    }

    public class Tongue(Player player, int tongueNum)
    {
        public Mode mode;
        public Rope rope = new();

        public bool Free => mode == Mode.Free;

        public bool Attached => mode == Mode.Attached;

        public void Shoot(Vector2 dir)
        {
            mode = Mode.Free;
            rope.positions = [player.mainBodyChunk.pos, player.mainBodyChunk.pos + dir * 100f];
        }

        public enum Mode
        {
            Retracted,
            Free,
            Attached
        }
    }
}

public class PlayerGraphics
{
    public Player player;
    public int mudSpriteCount;
    public RopeSegment[] ropeSegments;
    public Vector2[,] drawPositions;
    public float stretch;
    public float lastStretch;

    public PlayerGraphics(Player player)
    {
        this.player = player;
        Vector2 pos = player.mainBodyChunk.pos;
        drawPositions = new Vector2[,] { { pos, pos }, { pos, pos } };
    }

    public float RopeStretchFac => 1f / (1f + Vector2.Distance(ropeSegments[0].pos, ropeSegments[^1].pos) / 100f);

    // Puts the segment at fraction f of the rope at pos.
    public void AlignRope(float f, Vector2 pos)
    {
        ropeSegments[(int)MathF.Round(f * (ropeSegments.Length - 1))].pos = pos;
    }

    // The segments stay where AlignRope puts them.
    public void ConnectRopeSegments(int a, int b)
    {
    }

    // Local 0 is the sprite count; only the own slots are filled, leaving any slot that a patch adds.
    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // The game's InitiateSprites builds textured sprites and adds them to the camera's
        // containers; this stub only fills bare FSprite slots.
        int num = 10;
        num += mudSpriteCount;
        sLeaser.sprites = new FSprite[num];
        for (int i = 0; i < 10 + mudSpriteCount; i++)
        {
            sLeaser.sprites[i] = new FSprite();
        }
    }

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpointManager.Chain<On.PlayerGraphics.orig_DrawSprites>(OwnDrawSprites)(this, sLeaser, rCam, timeStacker, camPos);

    /// <summary>
    /// The body is empty in this stub, whereas the game's MSCUpdate does the More Slugcats
    /// per-frame graphics work, such as moving Saint's tongue rope segments.
    /// </summary>
    public void MSCUpdate() => HookEndpointManager.Chain<On.PlayerGraphics.orig_MSCUpdate>(self => { })(this);

    public static List<string> ColoredBodyPartList(SlugcatStats.Name slugcatID) => HookEndpointManager.Chain<On.PlayerGraphics.orig_ColoredBodyPartList>(id => ["Body", "Eyes"])(slugcatID);

    private static void OwnDrawSprites(PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 body = Vector2.Lerp(self.drawPositions[0, 1], self.drawPositions[0, 0], timeStacker) - camPos;
        sLeaser.sprites[9].x = body.x;
        sLeaser.sprites[9].y = body.y;
    }

    public class RopeSegment(int index, PlayerGraphics owner)
    {
        public Vector2 pos = owner.player.mainBodyChunk.pos;
        public Vector2 lastPos = owner.player.mainBodyChunk.pos;
        public bool claimedForBend;

        public void Update()
        {
            lastPos = pos;
        }
    }
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites;
    }
}

public class FSprite
{
    public float x;
    public float y;
    public bool isVisible = true;
}

public class TriangleMesh : FSprite
{
    public Vector2[] vertices;
    public Color color;

    public static TriangleMesh MakeLongMesh(int segments, bool pointyTip, bool customColor) => new() { vertices = new Vector2[segments * 4] };

    public void MoveVertice(int index, Vector2 pos) => vertices[index] = pos;
}
