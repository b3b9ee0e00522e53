// Scene 4 (Level2Controller): filled when the level is played.
static class Level2Scene
{
    public static void Build()
    {
    }
}
