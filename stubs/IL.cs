// Stand-in for the IL. hook events that MonoMod's HookGen generates; each patches its method.
using HarmonyLib;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace IL;

public static class PlayerGraphics
{
    public static event ILContext.Manipulator InitiateSprites
    {
        add => HookEndpointManager.Modify(AccessTools.Method(typeof(global::PlayerGraphics), nameof(InitiateSprites)), value);
        remove => HookEndpointManager.Unmodify(AccessTools.Method(typeof(global::PlayerGraphics), nameof(InitiateSprites)), value);
    }
}
