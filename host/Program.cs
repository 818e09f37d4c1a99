// The start: the console plays the phone. Usage: Host [--server URL] [--data DIR]; then one command a line.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string server = "http://127.0.0.1:5080/", data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--server") server = args[++i];
                else if (args[i] == "--data") data = args[++i];
            }
            var phone = Phone.Start(server, data);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
        }
    }
}
