/*
 * Draws symbols and text on the console and runs the game on two thread-pool workers. The drawing
 * grid has cells two columns wide: cell x is console column 2x. One worker calls the script's init
 * and then its loop once per tick. The other blocks on key presses and forwards each one. Both
 * workers take the same lock on the Engine type, so script callbacks never overlap.
 */
using System;
using System.Linq;
using System.Threading;

namespace CGE
{
    public class Engine
    {
        /// <summary>
        /// This is the thread that called Start; quit interrupts it to end Main's endless sleep.
        /// </summary>
        private static Thread main;
        /// <summary>
        /// Milliseconds per tick; setSpeed sets it to 1000 divided by the speed.
        /// </summary>
        private static int interval = 1000;

        public static void cls(ConsoleColor color)
        {
            Console.BackgroundColor = color;
            Console.Clear();
        }

        public static void drawPoint(char symbol, ConsoleColor color, Point p)
        {
            using (Color c = new Color(color))
            {
                Console.SetCursorPosition(p.x * 2, p.y);
                Console.Write(symbol);
                Console.SetCursorPosition(0, 0);
            }
        }

        public static void drawText(string str, ConsoleColor color, Rect r)
        {
            using (Color c = new Color(color))
            {
                int x = r.x * 2;
                int y = r.y;
                // Wraps the string into rows of width characters, at most height rows. For
                // example, width 3, height 5 and "abcdefg" write "abc", "def" and "g", then stop
                // at i = 3 because 7 <= 9. A width or height of zero or less skips the loop.
                for (int i = 0; r.width > 0 && r.height > 0; i++)
                {
                    if (i >= r.height)
                        return;
                    if (str.Length <= i * r.width)
                        return;

                    Console.SetCursorPosition(x, y + i);
                    int remainLength = Math.Min(r.width, str.Length - i * r.width);
                    for (int j = 0; j < remainLength; j++)
                    {
                        char ch = str[i * r.width + j];
                        Console.Write(ch);
                        // Characters below 128 get a trailing space so each one fills a two-column
                        // cell; other characters are written without one.
                        if (ch < 128)
                            Console.Write(' ');
                    }
                }
            }
        }

        /// <summary>
        /// Straight line from the rect's first cell (x, y) to its last (x + width - 1,
        /// y + height - 1): the longer side advances one cell a step and the shorter follows,
        /// rounded. A zero or negative width or height draws nothing, as in drawText.
        /// </summary>
        public static void drawLine(char symbol, ConsoleColor color, Rect r)
        {
            using (Color c = new Color(color))
            {
                if (r.width < 1 || r.height < 1)
                    return;
                // For a 1x1 rect, steps is 0, and the checks below avoid dividing by zero so the
                // single cell is drawn.
                int steps = Math.Max(r.width, r.height) - 1;
                for (int i = 0; i <= steps; i++)
                {
                    // This is i*(width-1)/steps rounded half up. For width 5 and height 3, steps
                    // is 4, x advances 0..4 and y runs 0,1,1,2,2.
                    int x = r.x + (steps == 0 ? 0 : (2 * i * (r.width - 1) + steps) / (2 * steps));
                    int y = r.y + (steps == 0 ? 0 : (2 * i * (r.height - 1) + steps) / (2 * steps));
                    Console.SetCursorPosition(x * 2, y);
                    Console.Write(symbol);
                }
                Console.SetCursorPosition(0, 0);
            }
        }

        public static void drawRect(char symbol, ConsoleColor color, Rect r)
        {
            using (Color c = new Color(color))
            {
                Console.SetCursorPosition(r.x * 2, r.y);
                // A negative width makes new string throw ArgumentOutOfRangeException. With height
                // 1 the side loop is skipped and the bottom row rewrites the top row.
                Console.Write(new string(symbol, r.width));
                for (int i = 1; i < r.height - 1; i++)
                {
                    Console.SetCursorPosition(r.x * 2, r.y + i);
                    Console.Write(symbol);
                    // This is the last cell's column. For example, x 1 and width 4 give 2 + 8 - 2
                    // = 8, which is cell 4 times two.
                    Console.SetCursorPosition(r.x * 2 + r.width * 2 - 2, r.y + i);
                    Console.Write(symbol);
                }
                Console.SetCursorPosition(r.x * 2, r.y + r.height - 1);
                Console.Write(new string(symbol, r.width));
                Console.SetCursorPosition(0, 0);
            }
        }

        public static void fillRect(char symbol, ConsoleColor color, Rect r)
        {
            using (Color c = new Color(color))
            {
                // Rows are width copies of the symbol, without the padding spaces that drawText
                // adds.
                string str = new string(symbol, r.width);
                for (int i = 0; i < r.height; i++)
                {
                    Console.SetCursorPosition(r.x * 2, r.y + i);
                    Console.Write(str);
                }
                Console.SetCursorPosition(0, 0);
            }
        }

        private static void GameInput(object state)
        {
            while (true)
            {
                // ReadKey(true) blocks until a key arrives and doesn't echo it.
                ConsoleKeyInfo k = Console.ReadKey(true);
                // Takes the same lock as GameRun's gameInit and gameLoop, so a key handler never
                // overlaps them on the one Lua state.
                lock (typeof(Engine))
                {
                    // The key goes out as an upper-cased one-character string, so 'a' and 'A'
                    // reach the script alike.
                    EngineImport.keypress(k.KeyChar.ToString().ToUpper());
                }
                Thread.Sleep(0);
            }
        }

        public static void Start()
        {
            main = Thread.CurrentThread;
            cls(Console.BackgroundColor);
            // Both workers loop forever; they run on pool threads, which are background threads,
            // so they don't keep the process alive.
            ThreadPool.QueueUserWorkItem(GameRun);
            ThreadPool.QueueUserWorkItem(GameInput);
        }

        private static void GameRun(object state)
        {
            // gameInit polls for the Lua state while holding this lock, so a key pressed before
            // the script loads waits until init has run.
            lock (typeof(Engine))
            {
                EngineImport.gameInit();
            }
            do
            {
                // Only the gameLoop call is timed. If it takes longer than interval, the next tick
                // starts at once.
                long tbegin = DateTime.UtcNow.Ticks;
                lock (typeof(Engine))
                {
                    EngineImport.gameLoop();
                }
                // The tick sleeps for whatever remains of the interval.
                int tprocess = (int)((DateTime.UtcNow.Ticks - tbegin) / TimeSpan.TicksPerMillisecond);
                // For example, with interval 500 and a 120 ms loop, the worker sleeps 380 ms.
                if (interval > tprocess)
                {
                    Thread.Sleep(interval - tprocess);
                }
            } while (true);
        }

        public static void setTitle(string title)
        {
            Console.Title = title;
        }

        public static void setSpeed(double speed)
        {
            // Convert.ToInt32 rounds the result, so speed 3 gives 333 ms. Speed 0 divides to
            // infinity and the conversion throws OverflowException.
            interval = Convert.ToInt32(1000 / speed);
        }

        public static void quit()
        {
            if (main != null)
            {
                // The interrupt ends Main's Thread.Sleep(-1) with ThreadInterruptedException, and
                // Main then returns.
                main.Interrupt();
            }
        }
    }
}
