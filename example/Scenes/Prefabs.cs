// The prefabs the levels instantiate (Resources "Prefabs/Light", "Prefabs/Bubble", "Prefabs/Leaf"), filled with the levels.
static class Prefabs
{
    public static void Register()
    {
    }
}
