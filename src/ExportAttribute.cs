/*
 * Marker attribute; Program registers only the marked EngineExport methods with Lua.
 */
using System;

namespace CGE
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
    }
}
