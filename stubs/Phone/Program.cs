// The phone stand-in's start: boots the app and takes commands from standard input.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseUrl = null;
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--base-url")
                {
                    baseUrl = args[i + 1];
                }
            }

            var phone = new Phone();
            try
            {
                Console.WriteLine(Phone.Help);
                phone.Start(baseUrl);
                phone.Run(Console.In);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"the app crashed: {ex}");
                return 1;
            }
        }
    }
}
