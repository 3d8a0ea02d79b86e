using System;

namespace WelvaDex.Core.REST
{
    /// <summary>
    /// Változón attribútum amely jelzi hogy a REST kérés össze állítása során a
    /// tulajdonshágnak paraméterül adott értékét URL kódolni kell.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class MustURLEncodeValueAttribute : Attribute
    {
    }
}
