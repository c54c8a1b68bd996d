using System;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Describes a plug-in class: its assembly's name, what it does, its category, its author, its
    /// title and where more is told about it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PlugInDescriptionAttribute : Attribute
    {
        private readonly string _Name;
        private readonly string _Description;
        private readonly string _Category;
        private readonly string _Author;
        private readonly string _Title;
        private readonly string _Url;

        public PlugInDescriptionAttribute(string name, string description, string category, string author, string title, string url)
        {
            _Name = name;
            _Description = description;
            _Category = category;
            _Author = author;
            _Title = title;
            _Url = url;
        }

        public string Name { get { return _Name; } }
        public string Description { get { return _Description; } }
        public string Category { get { return _Category; } }
        public string Author { get { return _Author; } }
        public string Title { get { return _Title; } }
        public string Url { get { return _Url; } }
    }
}
