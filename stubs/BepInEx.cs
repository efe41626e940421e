// Stand-in for BepInEx: the plugin attribute, and the base class that the host creates.
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string GUID, string Name, string Version) : Attribute
{
    public string Name { get; } = Name;
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin()
    {
        Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}
