// Stand-in for MonoMod.RuntimeDetour's HookEndpointManager: On. hooks are kept by their orig type and run through
// Chain; IL. hooks patch the method with a Harmony transpiler.
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour;

public static class HookEndpointManager
{
    private static readonly Dictionary<object, List<Delegate>> hooks = [];
    private static readonly Harmony harmony = new("MonoMod.RuntimeDetour");

    private static List<Delegate> Hooks(object key) => hooks.TryGetValue(key, out List<Delegate> list) ? list : hooks[key] = [];

    private static Type OrigType(Delegate hook) => hook.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;

    /// <summary>
    /// MonoMod's HookEndpointManager.Add also takes the hooked method. This stub keys each hook by
    /// the type of its first parameter, the orig delegate.
    /// </summary>
    public static void Add(Delegate hook) => Hooks(OrigType(hook)).Add(hook);

    public static void Remove(Delegate hook) => Hooks(OrigType(hook)).Remove(hook);

    // Wraps the own body in each hook in turn, so the last added runs first.
    public static T Chain<T>(T body) where T : Delegate
    {
        T orig = body;
        ParameterExpression[] args = [.. typeof(T).GetMethod("Invoke").GetParameters().Select(parameter => Expression.Parameter(parameter.ParameterType))];
        foreach (Delegate hook in Hooks(typeof(T)))
        {
            orig = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), args.Prepend<Expression>(Expression.Constant(orig))), args).Compile();
        }
        return orig;
    }

    public static void Modify(MethodBase method, Delegate manipulator)
    {
        Hooks(method).Add(manipulator);
        Repatch(method);
    }

    public static void Unmodify(MethodBase method, Delegate manipulator)
    {
        Hooks(method).Remove(manipulator);
        Repatch(method);
    }

    private static void Repatch(MethodBase method)
    {
        harmony.Unpatch(method, HarmonyPatchType.Transpiler, harmony.Id);
        harmony.Patch(method, transpiler: new HarmonyMethod(typeof(HookEndpointManager), nameof(Transpiler)));
    }

    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
    {
        ILContext il = new([.. instructions]);
        foreach (ILContext.Manipulator manipulator in Hooks(original))
        {
            manipulator(il);
        }
        return il.Instrs;
    }
}
