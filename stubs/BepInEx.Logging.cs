// Stand-in for BepInEx's log source: prints each entry as one console line with its level and source.
namespace BepInEx.Logging;

public class ManualLogSource(string sourceName)
{
    public void LogDebug(object data) => Log("Debug", data);

    public void LogMessage(object data) => Log("Message", data);

    public void LogError(object data) => Log("Error", data);

    private void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
}
