using System;

/// <summary>Starts the game on the stand-in engine and reads one command a line from standard input.</summary>
public static class Program
{
    public static void Main()
    {
        var host = new Host(Console.Out);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                if (!host.Execute(line)) break;
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
