using System;
using Example;

/// <summary>
/// The start: dotnet run --project example [--profile DIR] [--remote FILE] [--seed N] [--campaign DIR],
/// then one command a line on standard input (see README.md).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        HostOptions options = new HostOptions();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--profile":
                    options.ProfileDir = args[i + 1];
                    break;
                case "--remote":
                    options.RemoteSettingsFile = args[i + 1];
                    break;
                case "--seed":
                    options.Seed = int.Parse(args[i + 1]);
                    break;
                case "--campaign":
                    options.CampaignDir = args[i + 1];
                    break;
                default:
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
            }
        }

        Host.Start(options);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line))
            {
                break;
            }
        }
        Host.Stop();
        return 0;
    }
}
