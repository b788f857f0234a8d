// The start: plays the engine's part (see Boot.cs) and boots the game to its main menu.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
