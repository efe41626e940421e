// Stand-in for the On. hook events that MonoMod's HookGen generates; the stand-in methods run through their hooks.
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace On;

public static class RainWorld
{
    public delegate void orig_OnModsInit(global::RainWorld self);
    public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);

    public static event hook_OnModsInit OnModsInit
    {
        // HookGen's events pass the hooked MethodBase to HookEndpointManager.Add and Remove. These
        // stub events pass only the delegate, so a hook finds its method through its orig delegate
        // type.
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }
}

public static class Player
{
    public delegate void orig_ctor(global::Player self, AbstractCreature abstractCreature, World world);
    public delegate void hook_ctor(orig_ctor orig, global::Player self, AbstractCreature abstractCreature, World world);
    public delegate bool orig_SaintTongueCheck(global::Player self);
    public delegate bool hook_SaintTongueCheck(orig_SaintTongueCheck orig, global::Player self);
    public delegate void orig_ClassMechanicsSaint(global::Player self);
    public delegate void hook_ClassMechanicsSaint(orig_ClassMechanicsSaint orig, global::Player self);

    public static event hook_ctor ctor
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }

    public static event hook_SaintTongueCheck SaintTongueCheck
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }

    public static event hook_ClassMechanicsSaint ClassMechanicsSaint
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }
}

public static class PlayerGraphics
{
    public delegate void orig_DrawSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    public delegate void orig_MSCUpdate(global::PlayerGraphics self);
    public delegate void hook_MSCUpdate(orig_MSCUpdate orig, global::PlayerGraphics self);
    public delegate List<string> orig_ColoredBodyPartList(SlugcatStats.Name slugcatID);
    public delegate List<string> hook_ColoredBodyPartList(orig_ColoredBodyPartList orig, SlugcatStats.Name slugcatID);

    public static event hook_DrawSprites DrawSprites
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }

    public static event hook_MSCUpdate MSCUpdate
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }

    public static event hook_ColoredBodyPartList ColoredBodyPartList
    {
        add => HookEndpointManager.Add(value);
        remove => HookEndpointManager.Remove(value);
    }
}
