/*
 * Holds the mod's one Remix setting, isEnabled (default true), which the static instance binds
 * when built; Initialize shows it on a single tab as a checkbox beside its label.
 */
using Menu.Remix.MixedUI;
using UnityEngine;

namespace tonguesforeveryslug;

class Options : OptionInterface
{
    public static Options instance = new();
    public static Configurable<bool> isEnabled;

    public Options()
    {
        isEnabled = config.Bind("isEnabled", true);
    }

    public override void Initialize()
    {
        base.Initialize();
        OpTab tab = new(this, "Options");
        Tabs = [tab];
        tab.AddItems(new OpCheckBox(isEnabled, new Vector2(10f, 550f)), new OpLabel(40f, 553f, "Tongues for every slugcat but Saint and Spear"));
    }
}
