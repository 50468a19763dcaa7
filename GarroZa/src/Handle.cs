/*
 * Interns names as Handle objects. GetHandle returns the same instance for equal strings, so
 * handles compare and act as dictionary keys by reference.
 */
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
            Handle result = null;
            // Null or empty names yield null and are never registered.
            if (name != null && name != "")
            {
                try
                {
                    // For an unseen name, the lookup throws, and the catch block creates and
                    // stores the new handle.
                    result = s_handles[name];
                }
                catch (KeyNotFoundException)
                {
                    result = new Handle(name);
                    s_handles[name] = result;
                }
            }
            return result;
        }
    }
}
