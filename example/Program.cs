// The start: scene Main, then one command a line from standard input until quit or its end.
using System;
using System.Globalization;

public static class Program {
    public static void Main() {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        MainScene.Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
            if (line.Trim() == "") continue;
            try {
                MainScene.Run(line);
            } catch (Exception e) {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
