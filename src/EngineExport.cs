/*
 * Holds the functions a script can call. Each method marked Export is registered with Lua under
 * its own name. Each one reads x, y, width, height and color from a Lua table into engine values
 * and calls the matching Engine method. Symbol indices are resolved through Symbols and text keys
 * through Strings, which falls back to the key itself.
 */
using System;
using NLua;

namespace CGE
{
    public static class EngineExport
    {
        [Export]
        public static void cls(string color)
        {
            Engine.cls(GetColor(color));
        }

        [Export]
        public static void drawPoint(int symbolIndex, LuaTable table)
        {
            Point p = new Point();
            p.x = GetX(table);
            p.y = GetY(table);

            // The index is a position in the Symbols table; an index outside it throws
            // IndexOutOfRangeException.
            Engine.drawPoint(Symbols.CharAt(symbolIndex), GetColor(table), p);
        }

        [Export]
        public static void drawText(string stringKey, LuaTable table)
        {
            Engine.drawText(Strings.StringAt(stringKey), GetColor(table), GetRect(table));
        }

        [Export]
        public static void fillRect(int symbolIndex, LuaTable table)
        {
            Engine.fillRect(Symbols.CharAt(symbolIndex), GetColor(table), GetRect(table));
        }

        [Export]
        public static void drawRect(int symbolIndex, LuaTable table)
        {
            Engine.drawRect(Symbols.CharAt(symbolIndex), GetColor(table), GetRect(table));
        }

        [Export]
        public static void drawLine(int symbolIndex, LuaTable table)
        {
            Engine.drawLine(Symbols.CharAt(symbolIndex), GetColor(table), GetRect(table));
        }

        [Export]
        public static void set(LuaTable table)
        {
            // The title key is looked up in Strings; speed is the number of ticks per second.
            Engine.setTitle(Strings.StringAt((string)table["title"]));
            Engine.setSpeed(Convert.ToDouble(table["speed"]));
        }

        [Export]
        public static void quit()
        {
            Engine.quit();
        }

        private static ConsoleColor GetColor(LuaTable table)
        {
            return GetColor((string)table["color"]);
        }

        private static ConsoleColor GetColor(string color)
        {
            try
            {
                // Names match case-sensitively: "Red" parses but "red" doesn't. A failed or null
                // name falls back to the current foreground color.
                return (ConsoleColor)Enum.Parse(typeof(ConsoleColor), color);
            }
            catch (Exception)
            {
                return Console.ForegroundColor;
            }
        }

        private static Rect GetRect(LuaTable table)
        {
            Rect rect = new Rect();
            rect.x = GetX(table);
            rect.y = GetY(table);
            // Convert.ToInt32 turns a null field into 0, so a table without width or height draws
            // nothing in drawText or fillRect.
            rect.width = Convert.ToInt32(table["width"]);
            rect.height = Convert.ToInt32(table["height"]);
            return rect;
        }

        private static int GetX(LuaTable table)
        {
            return Convert.ToInt32(table["x"]);
        }

        private static int GetY(LuaTable table)
        {
            return Convert.ToInt32(table["y"]);
        }
    }

}
