// Scene 9 (Level7Controller): filled when the level is played.
static class Level7Scene
{
    public static void Build()
    {
    }
}
