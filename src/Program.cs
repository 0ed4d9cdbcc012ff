using System;
using LuaInterface;
using System.Reflection;
using System.Threading;

namespace CGE
{
    class Program
    {
        public static void Main(string[] args)
        {

#if DEBUG
#else

            try
            {
#endif

            Console.CursorVisible = false;
            Engine.Start();

            Lua lua = new Lua();
            EngineImport.setLua(lua);
            MethodInfo[] methodInfoArray = typeof(EngineExport).GetMethods();
            foreach (MethodInfo methodInfo in methodInfoArray)
            {
                if (methodInfo.IsDefined(typeof(ExportAttribute), false))
                {
                    lua.RegisterFunction(methodInfo.Name, null, methodInfo);
                }
            }

            lua.DoFile("entry.lua");

            Thread.Sleep(-1);

#if DEBUG
#else

        } catch(Exception e) {
    Console.WriteLine(e);
}
#endif
        }
    }
}
