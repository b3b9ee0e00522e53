// Scene 5 (Level3Controller): filled when the level is played.
static class Level3Scene
{
    public static void Build()
    {
    }
}
