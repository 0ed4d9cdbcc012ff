using System;
using NLua;
using System.Reflection;
using System.Text;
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
            // Script files are UTF-8, so text beyond ASCII reaches drawText and set as written.
            lua.State.Encoding = Encoding.UTF8;
            foreach (MethodInfo methodInfo in typeof(EngineExport).GetMethods())
            {
                if (methodInfo.IsDefined(typeof(ExportAttribute), false))
                {
                    lua.RegisterFunction(methodInfo.Name, null, methodInfo);
                }
            }

            lua.DoFile("entry.lua");
            // Handed on once the script has loaded, so no callback uses the state while DoFile does.
            EngineImport.setLua(lua);

            try
            {
                Thread.Sleep(-1);
            }
            catch (ThreadInterruptedException)
            {
                // quit interrupts the sleep; returning here ends the program with exit code 0.
            }

#if DEBUG
#else

        } catch(Exception e) {
    Console.WriteLine(e);
}
#endif
        }
    }
}
