using System;

namespace WelroTor
{
    /// <summary>
    /// Names the Parse class that a model is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ParseClassAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Names the Parse field that a property is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParsePropertyAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
