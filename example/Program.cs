using System;
using System.Text;

public static class Program
{
    /// <summary>Plays the game from standard input, a line per player action, until the input ends.</summary>
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        var game = new Game(Console.Out);
        game.Run();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            game.Play(line);
        }
    }
}
