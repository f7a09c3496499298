using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("The game project does not compile yet; nothing to start.");
            return 0;
        }
    }
}
