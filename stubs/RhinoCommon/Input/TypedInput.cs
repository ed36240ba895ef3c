// Stand-in for Rhino's command line: prompts go to the console and the answers are the lines
// typed on standard input. An empty line is Enter; "Esc", or the end of input, is Esc.
using System;

namespace Rhino.Input
{
    internal static class TypedInput
    {
        /// <summary>Prints the prompt, reads one line and echoes it; null stands for Esc.</summary>
        internal static string ReadLine(string prompt)
        {
            Console.Write(prompt + ": ");
            var line = Console.ReadLine();
            Console.WriteLine(line ?? "Esc");
            if (line == null || line.Trim().Equals("Esc", StringComparison.OrdinalIgnoreCase)) return null;
            return line.Trim();
        }
    }
}
