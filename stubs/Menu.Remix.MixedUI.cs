// Stand-in for the game's Remix menu elements: a tab and the items that it holds.
using UnityEngine;

namespace Menu.Remix.MixedUI;

public abstract class UIelement
{
}

public class OpTab(OptionInterface owner, string name)
{
    public List<UIelement> items = [];

    public void AddItems(params UIelement[] elements) => items.AddRange(elements);
}

public class OpCheckBox(Configurable<bool> config, Vector2 pos) : UIelement
{
    public Configurable<bool> cfgEntry = config;
}

public class OpLabel(float posX, float posY, string text) : UIelement
{
    public string text = text;
}
