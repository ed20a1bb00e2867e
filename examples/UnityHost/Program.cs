// Does Unity's part for one of the game's OnGUI scripts: dotnet run --project examples/UnityHost -- ClientKPI
// It makes a GameObject with the script, pumps frames, prints the numbered controls whenever they change and reads
// lines from stdin once the screen is still: "N" presses or selects control N, "N=text" types into it, "N=k" picks
// entry k of a toolbar. It exits at the end of input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const double StillSeconds = 0.3;

    public static int Main(string[] args)
    {
        var type = args.Length == 1 ? typeof(ClientKPI).Assembly.GetType(args[0]) : null;
        if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            Console.Error.WriteLine("usage: UnityHost ClientKPI|ClientManage");
            return 2;
        }

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var script = new GameObject(type.Name);
        script.AddComponent(type);

        string shown = null;
        var clock = Stopwatch.StartNew();
        var still = Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            PlayerLoop.Step((float)(now - last));
            last = now;

            string screen = String.Join(Environment.NewLine, GUIPass.Controls.GroupBy(c => c.Row).Select(row => String.Join("   ", row)));
            if (screen != shown)
            {
                shown = screen;
                Console.WriteLine("----");
                Console.WriteLine(screen);
                still.Restart();
                continue;
            }
            if (still.Elapsed.TotalSeconds < StillSeconds)
            {
                continue;
            }
            if (lines.IsCompleted)
            {
                break;
            }
            if (lines.TryTake(out string input))
            {
                Console.WriteLine("> " + input);
                Apply(input);
                still.Restart();
            }
        }

        UnityEngine.Object.Destroy(script);
        return 0;
    }

    private static void Apply(string input)
    {
        string[] parts = input.Split(new[] { '=' }, 2);
        if (Int32.TryParse(parts[0].Trim(), out int number))
        {
            GUIPass.Queue(number, parts.Length > 1 ? parts[1] : "");
        }
        else if (input.Trim().Length > 0)
        {
            Console.WriteLine("? type N, N=text or N=k");
        }
    }
}
