/*
 * Sets the console foreground color while a using block runs and restores the color saved at
 * construction on Dispose.
 */
using System;

namespace CGE
{
    public class Color : IDisposable
    {
        private ConsoleColor defaultColor;
        public Color(ConsoleColor color)
        {
            defaultColor = Console.ForegroundColor;
            Console.ForegroundColor = color;
        }

        public void Dispose()
        {
            Console.ForegroundColor = defaultColor;
        }
    }
}
