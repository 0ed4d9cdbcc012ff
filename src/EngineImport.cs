/*
 * Holds the Lua state and calls the script's keypress, gameLoop and gameInit globals. Until setLua
 * runs, keypress and gameLoop return at once, while gameInit polls every 100 ms. Because of this,
 * the script's init runs before its first loop tick.
 */
using NLua;
using System.Threading;

namespace CGE
{
    public class EngineImport
    {
        private static Lua lua;

        /// <summary>
        /// 键盘事件，Key表示触发的按键
        /// </summary>
        public static void keypress(string key)
        {
            if (lua == null)
                return;
            // A global that is missing or isn't a function is skipped.
            LuaFunction func = lua["keypress"] as LuaFunction;
            if (func != null)
            {
                func.Call(key);
            }
        }

        public static void setLua(Lua lua)
        {
            EngineImport.lua = lua;
        }

        /// <summary>
        /// 游戏主循环
        /// </summary>
        public static void gameLoop()
        {
            if (lua == null)
                return;
            LuaFunction func = lua["gameLoop"] as LuaFunction;
            if (func != null)
            {
                func.Call();
            }
        }

        public static void gameInit()
        {
            while (lua == null)
            {
                Thread.Sleep(100);
            }
            LuaFunction func = lua["gameInit"] as LuaFunction;
            if (func != null)
            {
                func.Call();
            }
        }
    }
}
