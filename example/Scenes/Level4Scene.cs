// Scene 6 (Level4Controller): filled when the level is played.
static class Level4Scene
{
    public static void Build()
    {
    }
}
