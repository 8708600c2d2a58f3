// Stand-in for the phone: starts the app's MainActivity on a data folder and is its screen (see Device.cs).
// Usage: dotnet run --project stubs/Phone -- --data DIR   then one command a line on standard input.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int i = Array.IndexOf(args, "--data");
            if (i < 0 || i + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: Phone --data DIR");
                return 2;
            }
            var phone = new Device();
            Console.WriteLine(phone.Start(args[i + 1]));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Command(line));
                if (phone.Stopped)
                {
                    break;
                }
            }
            phone.Stop();
            // The phone is switched off: the app's own threads (its log writer) end with it.
            Environment.Exit(0);
            return 0;
        }
    }
}
