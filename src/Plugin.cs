/*
 * Gives slugcats other than Saint and Spear a grappling tongue while the remix option is on, by
 * hooking player and player-graphics methods once mods have initialised. OnEnable only attaches
 * the mods-init hook, and that hook registers the options menu and then attaches every other hook.
 * The constructor hook gives the player a Tongue, the ClassMechanicsSaint hook fires it on a fresh
 * jump press, and the SaintTongueCheck hook decides whether firing is allowed. On the graphics
 * side, the IL hook adds a sprite slot and fills the last slot with a mesh, MSCUpdate lays the
 * rope segments along the tongue rope, and DrawSprites moves the mesh vertices along those
 * segments. Most hooks read Options.isEnabled on each call, but the IL hook reads it once, when it
 * is applied.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using System.Security.Permissions;
using System.Security;
using MoreSlugcats;
using RWCustom;
using UnityEngine;
using Mono.Cecil.Cil;
using On;
using MonoMod.RuntimeDetour;
using BepInEx.Logging;
using MonoMod.Cil;

#pragma warning disable CS0618
[module: UnverifiableCode]
#pragma warning restore CS0618

namespace tonguesforeveryslug;

/// <summary>
/// The plugin GUID is AUTHOR + "." + MOD_ID, the same key used to register the options interface
/// below.
/// </summary>
[BepInPlugin(AUTHOR + "." + MOD_ID, MOD_NAME, VERSION)]
class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Set in OnEnable so that the static hooks, which have no instance, can log.
    /// </summary>
    public static ManualLogSource Logger { get; private set; }

    public Plugin()
    {
    }

    public const string VERSION = "1.0.2";
    public const string MOD_NAME = "Tongues for Everyscug";
    public const string MOD_ID = "tonguesforeveryslug";
    public const string AUTHOR = "galvatec";

    /// <summary>
    /// Makes the setup below run only once, even if OnModsInit is called again.
    /// </summary>
    private static bool isInit;

    public void OnEnable()
    {
        Logger = base.Logger;
        Logger.LogDebug("[galvatec] Tonguesforeveryslug has started.");
        On.RainWorld.OnModsInit += RainWorld_OnModsInit;
    }

    private static void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        // The game's own mod initialisation runs first, and only then does this setup run.
        orig.Invoke(self);
        if (isInit)
            return;
        isInit = true;

        MachineConnector.SetRegisteredOI(AUTHOR + "." + MOD_ID, Options.instance);
        Logger.LogDebug("[galvatec] Tonguesforeveryslug finished setting up remix menu");

        // If any hook fails to attach, the error is logged and the game carries on, but the hooks
        // after it are not attached.
        try
        {
            On.Player.SaintTongueCheck += SaintTongueCheckHook;
            On.Player.ClassMechanicsSaint += ClassMechanicsSaintHook;
            On.Player.ctor += CtorHook;

            // An IL manipulator runs when it is attached, so the option's value at this moment
            // decides whether the sprite changes are written in.
            IL.PlayerGraphics.InitiateSprites += InitiateSpritesIL;
            On.PlayerGraphics.DrawSprites += DrawSpritesHook;
            On.PlayerGraphics.MSCUpdate += MSCUpdateHook;

            On.PlayerGraphics.ColoredBodyPartList += ColoredBodyPartListHook;

            Logger.LogMessage("Tonguesforeveryslug is running!");
        }
        catch (System.Exception e) 
        { 
            Logger.LogError(e);
        }
    }

    /// <summary>
    /// Adds a "Tongue" entry to the body-part list returned by the original, except for Saint and
    /// Spear, who are left as they were.
    /// </summary>
    public static List<string> ColoredBodyPartListHook(On.PlayerGraphics.orig_ColoredBodyPartList orig, SlugcatStats.Name slugcatID)
    {
        List<string> list = orig.Invoke(slugcatID);
        if (Options.isEnabled.Value)
        {
            if (slugcatID != MoreSlugcatsEnums.SlugcatStatsName.Saint && slugcatID != MoreSlugcatsEnums.SlugcatStatsName.Spear)
            {
                list.Add("Tongue");
            }
        }
        return list;
    }

    /// <summary>
    /// Replaces the original check while the option is on: orig is not called, and unconscious
    /// players get false. With the option off, the original check answers.
    /// </summary>
    public static bool SaintTongueCheckHook(On.Player.orig_SaintTongueCheck orig, Player self)
    {
        if (self.Consious && Options.isEnabled.Value)
        {
            // With the option on, Spear and any blocked state (tongue not retracted, climbing,
            // swimming, grabbing a vine or pole) fall through to the last line, which then returns
            // false.
            if (self.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear && self.tongue.mode == Player.Tongue.Mode.Retracted && self.bodyMode != Player.BodyModeIndex.CorridorClimb && !self.corridorDrop && self.bodyMode != Player.BodyModeIndex.ClimbIntoShortCut && self.bodyMode != Player.BodyModeIndex.WallClimb && self.bodyMode != Player.BodyModeIndex.Swimming && self.animation != Player.AnimationIndex.VineGrab && self.animation != Player.AnimationIndex.ZeroGPoleGrab)
                return !self.monkAscension;
        }
        // Because of the short-circuit, orig is called only when the option is off.
        return !Options.isEnabled.Value && orig.Invoke(self);
    }

    public static void InitiateSpritesIL(ILContext il)
    {
        if (!Options.isEnabled.Value)
            return;
        try
        {
            ILCursor cursor = new(il);

            // Matches the local sprite count being increased by mudSpriteCount and stored back
            // into local 0. The cursor lands just after that store.
            if (cursor.TryGotoNext(MoveType.After,
                x => x.MatchLdloc(0),
                x => x.MatchLdarg(0),
                x => x.MatchLdfld<PlayerGraphics>("mudSpriteCount"),
                x => x.MatchAdd(),
                x => x.MatchStloc(0)))
            {
                // Pushes the count and the PlayerGraphics. The delegate returns 1 or 0, and the
                // sum is stored back, so every slugcat except Saint and Spear gets one extra
                // sprite slot.
                cursor.Emit(OpCodes.Ldloc_0);
                cursor.Emit(OpCodes.Ldarg_0);
                cursor.EmitDelegate((PlayerGraphics self) =>
                {
                    Logger.LogMessage("IS INSIDE DELEGATE");
                    if (self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear)
                    {
                        Logger.LogMessage("IS NOT SAINT");
                        return 1;
                    }
                    return 0;
                });
                cursor.Emit(OpCodes.Add);
                cursor.Emit(OpCodes.Stloc_0);

                // Moves four instructions further into the original body. The second delegate
                // indexes sLeaser.sprites, so it relies on that array existing at this point.
                cursor.Index += 4;

                cursor.Emit(OpCodes.Ldarg_0);
                cursor.Emit(OpCodes.Ldarg_1);
                cursor.EmitDelegate((PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser) =>
                {
                    Logger.LogMessage("TRYING TO INITIALIZING TONGUE");
                    if (self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear)
                    {
                        Logger.LogMessage("INITIALIZING TONGUE");

                        // Segments are created only if none exist yet, so rope segments already
                        // built by the game are kept.
                        if (self.ropeSegments == null)
                        {
                            self.ropeSegments = new PlayerGraphics.RopeSegment[20];
                            for (int i = 0; i < self.ropeSegments.Length; i++)
                            {
                                self.ropeSegments[i] = new PlayerGraphics.RopeSegment(i, self);
                            }
                        }

                        // Puts the tongue mesh in the last sprite slot, which is the one added
                        // above. It has ropeSegments.Length - 1 pieces, for example 19 pieces for
                        // 20 segments.
                        sLeaser.sprites[sLeaser.sprites.Length - 1] = TriangleMesh.MakeLongMesh(self.ropeSegments.Length - 1, false, true);
                        (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).color = new Color(1f, 0.5f, 0.50196f, 0.65098f);
                        Logger.LogMessage("FINISHED INITIALIZING TONGUE");
                    }
                });
                Logger.LogMessage("TonguesForEveryslug IL WORKS!");
            }
        }
        catch (Exception error)
        {
            Logger.LogError("TonguesForEveryslug setCustomFlagsIL has errored! " + error);
        }
    }

    public static void DrawSpritesHook(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig.Invoke(self, sLeaser, rCam, timeStacker, camPos);
        try
        {
            // Skips the work when the player has no room.
            if (Options.isEnabled.Value && self.player.room != null && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear)
            {
                Vector2 start = Vector2.Lerp(self.drawPositions[0, 1], self.drawPositions[0, 0], timeStacker);
                Vector2 end = Vector2.Lerp(self.drawPositions[1, 1], self.drawPositions[1, 0], timeStacker);
                float stretch = Mathf.Lerp(self.lastStretch, self.stretch, timeStacker);
                // The tongue starts at segment 0, pushed 1 unit further along the direction from
                // segment 1 towards it.
                start = Vector2.Lerp(self.ropeSegments[0].lastPos, self.ropeSegments[0].pos, timeStacker);
                start += Custom.DirVec(Vector2.Lerp(self.ropeSegments[1].lastPos, self.ropeSegments[1].pos, timeStacker), start) * 1f;
                float length = 0f;
                for (int i = 1; i < self.ropeSegments.Length; i++)
                {
                    float f = i / (float)(self.ropeSegments.Length - 1);
                    // The last two iterations (i = 18 and 19 when there are 20 segments) end at
                    // the sprite at index 9, with camPos added back to turn its screen position
                    // into a world position.
                    end = ((i >= self.ropeSegments.Length - 2) ? new Vector2(sLeaser.sprites[9].x + camPos.x, sLeaser.sprites[9].y + camPos.y) : Vector2.Lerp(self.ropeSegments[i].lastPos, self.ropeSegments[i].pos, timeStacker));
                    Vector2 perpendicular = Custom.PerpendicularVector((start - end).normalized);
                    // Width runs from 0.2 to 1.8. At the ends sin(f*pi) is 0, giving 0.2 + 1.6 * 1
                    // = 1.8. Towards the middle it moves to the stretch value: with stretch = 0.5 at f
                    // = 0.5, the width is 0.2 + 0.8 = 1.0.
                    float width = 0.2f + 1.6f * Mathf.Lerp(1f, stretch, Mathf.Pow(Mathf.Abs(Mathf.Sin(f * Mathf.PI)), 0.7f));
                    // Each piece is a quad whose four vertices are (i-1)*4 to (i-1)*4+3, so 20
                    // segments write vertices 0 to 75. The corners a and b sit on opposite sides
                    // of the segment.
                    Vector2 a = start - perpendicular * width;
                    Vector2 b = end + perpendicular * width;
                    // NaN distances are left out of the running length.
                    float distance = Mathf.Sqrt(Mathf.Pow(a.x - b.x, 2f) + Mathf.Pow(a.y - b.y, 2f));
                    if (!float.IsNaN(distance))
                    {
                        length += distance;
                    }
                    (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).color = new Color(1f, 0.5f, 0.50196f, 0.65098f);
                    (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).MoveVertice((i - 1) * 4, a - camPos);
                    (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).MoveVertice((i - 1) * 4 + 1, start + perpendicular * width - camPos);
                    (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).MoveVertice((i - 1) * 4 + 2, end - perpendicular * width - camPos);
                    (sLeaser.sprites[sLeaser.sprites.Length - 1] as TriangleMesh).MoveVertice((i - 1) * 4 + 3, b - camPos);
                    // The next quad starts where this one ended, so the pieces join into one
                    // strip.
                    start = end;
                }
                // The mesh is shown only while the tongue is Free or Attached, and is hidden in
                // every other mode.
                if (self.player.tongue.Free || self.player.tongue.Attached)
                {
                    sLeaser.sprites[sLeaser.sprites.Length - 1].isVisible = true;
                }
                else
                {
                    sLeaser.sprites[sLeaser.sprites.Length - 1].isVisible = false;
                }
            }
        }
        catch (Exception error)
        {
            // Because orig has already drawn, an error here only leaves the tongue mesh out of
            // date for this frame.
            Logger.LogError(error);
            return;
        }
    }

    public static void MSCUpdateHook(On.PlayerGraphics.orig_MSCUpdate orig, PlayerGraphics self)
    {
        orig.Invoke(self);
        try
        {
            if (!(Options.isEnabled.Value && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint && self.player.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear))
                return;
            // The previous value is kept so that DrawSprites can blend between stretch values
            // using timeStacker.
            self.lastStretch = self.stretch;
            self.stretch = self.RopeStretchFac;
            List<Vector2> points = new List<Vector2>();
            // Collects the rope positions from the last one down to index 1, then the body chunk,
            // so the points run from the tongue's far end to the player.
            for (int i = self.player.tongue.rope.TotalPositions - 1; i > 0; i--)
            {
                points.Add(self.player.tongue.rope.GetPosition(i));
            }
            points.Add(self.player.mainBodyChunk.pos);
            float total = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                total += Vector2.Distance(points[i - 1], points[i]);
            }
            float length = 0f;
            for (int j = 0; j < points.Count; j++)
            {
                if (j > 0)
                {
                    length += Vector2.Distance(points[j - 1], points[j]);
                }
                // Each point is aligned at its share of the total length. For example, with points
                // 3 and then 1 unit apart, the fractions are 0, 0.75 and 1.
                self.AlignRope(length / total, points[j]);
            }
            // The segments are updated first, then linked pairwise from segment 1 down to segment
            // 0. Finally claimedForBend is cleared so the next frame starts fresh.
            for (int i = 0; i < self.ropeSegments.Length; i++)
            {
                self.ropeSegments[i].Update();
            }
            for (int i = 1; i < self.ropeSegments.Length; i++)
            {
                self.ConnectRopeSegments(i, i - 1);
            }
            for (int i = 0; i < self.ropeSegments.Length; i++)
            {
                self.ropeSegments[i].claimedForBend = false;
            }
        }
        catch (Exception error)
        {
            Logger.LogError(error);
            return;
        }
    }
    
    public static void CtorHook(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
    {
        orig.Invoke(self, abstractCreature, world);
        if (!Options.isEnabled.Value)
            return;
        // An existing tongue, such as one built by the original constructor, is left in place.
        if (self.tongue == null)
        {
            self.tongue = new Player.Tongue(self, 0);
        }
    }

    public static void ClassMechanicsSaintHook(On.Player.orig_ClassMechanicsSaint orig, Player self)
    {
        if (Options.isEnabled.Value)
        {
            if (self.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Saint && self.SlugCatClass != MoreSlugcatsEnums.SlugcatStatsName.Spear)
            {
                // Fires only on the first frame of a jump press, without pickup held, with canJump
                // at or below 0, while not crawling or climbing, and only when the old-tongue
                // setting is off and SaintTongueCheck, which the hook above decides, allows it.
                if (!MMF.cfgOldTongue.Value && self.input[0].jmp && !self.input[1].jmp && !self.input[0].pckp && self.canJump <= 0 && self.bodyMode != Player.BodyModeIndex.Crawl && self.animation != Player.AnimationIndex.ClimbOnBeam && self.animation != Player.AnimationIndex.AntlerClimb && self.animation != Player.AnimationIndex.HangFromBeam && self.SaintTongueCheck())
                {
                    // Forward and upward, for example flipDirection 1 gives (1, 0.7), which
                    // normalises to about (0.82, 0.57). Holding up aims straight up instead.
                    Vector2 direction = new Vector2(self.flipDirection, 0.7f).normalized;
                    if (self.input[0].y > 0)
                    {
                        direction = new Vector2(0f, 1f);
                    }
                    // Adds 0.2 of the velocity's direction to the aim and renormalises, so the
                    // shot leans the way the player is moving.
                    direction = (direction + self.mainBodyChunk.vel.normalized * 0.2f).normalized;
                    self.tongue.Shoot(direction);
                }
            }
        }
        // The original runs in every case, and always after any shot fired here.
        orig.Invoke(self);
    }
}
