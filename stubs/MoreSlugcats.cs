// Stand-in for the game's More Slugcats enums.
namespace MoreSlugcats;

public static class MoreSlugcatsEnums
{
    public static class SlugcatStatsName
    {
        public static readonly SlugcatStats.Name Saint = new("Saint");
        public static readonly SlugcatStats.Name Spear = new("Spear");
    }
}
