// Scene 7 (Level5Controller): filled when the level is played.
static class Level5Scene
{
    public static void Build()
    {
    }
}
