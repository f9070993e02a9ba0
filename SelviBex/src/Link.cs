using System;

namespace SelviBex
{
    /// <summary>
    /// Ein Link der Palette: Name und Adresse.
    /// </summary>
    public struct Link
    {
        public string Name;
        public Uri Url;

        public Link(string _Name, string _Url)
        {
            Name = _Name;
            Url = new Uri(_Url);
        }
    }
}
