// Stand-in for MonoMod.Cil over Harmony: the cursor reads and edits the method's body as Harmony's CodeInstruction list.
using HarmonyLib;
using OpCode = Mono.Cecil.Cil.OpCode;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace MonoMod.Cil;

/// <summary>
/// MonoMod's MoveType also has AfterLabel; this stub has only Before and After.
/// </summary>
public enum MoveType
{
    Before,
    After
}

public class ILContext(List<CodeInstruction> instrs)
{
    public delegate void Manipulator(ILContext il);

    public List<CodeInstruction> Instrs { get; } = instrs;
}

public class ILCursor(ILContext context)
{
    public int Index { get; set; }

    public bool TryGotoNext(MoveType moveType, params Func<CodeInstruction, bool>[] predicates)
    {
        for (int i = Index; i + predicates.Length <= context.Instrs.Count; i++)
        {
            if (predicates.Select((predicate, j) => predicate(context.Instrs[i + j])).All(match => match))
            {
                Index = moveType == MoveType.After ? i + predicates.Length : i;
                return true;
            }
        }
        return false;
    }

    public void Emit(OpCode opCode)
    {
        Insert(new CodeInstruction(typeof(OpCodes).GetFields().Select(field => (System.Reflection.Emit.OpCode)field.GetValue(null)).First(emitCode => emitCode.Value == opCode.Value)));
    }

    public void EmitDelegate<T>(T cb) where T : Delegate
    {
        Insert(CodeInstruction.CallClosure(cb));
    }

    private void Insert(CodeInstruction instruction)
    {
        context.Instrs.Insert(Index++, instruction);
    }
}

public static class ILPatternMatchingExt
{
    public static bool MatchLdloc(this CodeInstruction instr, int index) => instr.IsLdloc() && instr.LocalIndex() == index;

    public static bool MatchStloc(this CodeInstruction instr, int index) => instr.IsStloc() && instr.LocalIndex() == index;

    public static bool MatchLdarg(this CodeInstruction instr, int index) => instr.IsLdarg(index);

    public static bool MatchAdd(this CodeInstruction instr) => instr.opcode == OpCodes.Add;

    public static bool MatchLdfld<T>(this CodeInstruction instr, string name) => instr.LoadsField(AccessTools.Field(typeof(T), name));
}
