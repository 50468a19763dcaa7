using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GarroZa
{
    public class Handle
    {
        protected String m_name;
        public String Name
        {
            get { return m_name; }
        }

        protected Handle() { }
        protected Handle(String name)
        {
            m_name = name;
        }

        // static
        protected static Dictionary<String, Handle> s_handles = new Dictionary<String, Handle>();
        public static Handle GetHandle(String name)
        {
            Handle Result = null;
            if (name != null && name != "")
            {
                try
                {
                    Result = s_handles[name];
                }
                catch (KeyNotFoundException)
                {
                    Result = new Handle(name);
                    s_handles[name] = Result;
                }
            }
            return Result;
        }
    }
}
