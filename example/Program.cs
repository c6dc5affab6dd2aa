// Starts the game on the stand-in engine and runs one command a line from standard input.
using System;

Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
    try
    {
        Console.WriteLine(Host.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {line}: {e.GetBaseException().Message}");
    }
}
