// Scene 3 (Level1Controller): filled when the level is played.
static class Level1Scene
{
    public static void Build()
    {
    }
}
