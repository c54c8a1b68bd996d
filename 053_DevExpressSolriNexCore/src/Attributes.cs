/*
 * Declares four class-level attributes. Each one carries a single value in a public readonly field
 * set by its constructor: a title, a submenu name, a user level or a view-pane identifier. Because
 * the fields are readonly, a value read back through reflection is always the one given in the
 * attribute declaration.
 */
namespace DevExpress.SolriNex.Core
{
    using System;
    #region TitleAttribute
    [AttributeUsage(AttributeTargets.Class)]
    public class TitleAttribute : Attribute
    {
        public readonly string Title;
        public TitleAttribute(string title)
        {
            Title = title;
        }
    }
    #endregion

    #region SubMenuAttribute
    [AttributeUsage(AttributeTargets.Class)]
    public class SubMenuAttribute : Attribute
    {
        public readonly string Name;
        public SubMenuAttribute(string name)
        {
            Name = name;
        }
    }
    #endregion

    #region UserLevelAttribute
    [AttributeUsage(AttributeTargets.Class)]
    public class UserLevelAttribute : Attribute
    {
        public readonly UserLevel Level;
        public UserLevelAttribute(UserLevel level)
        {
            Level = level;
        }

        /// <summary>
        /// Static copies of the three UserLevel values of the same names. Each holds exactly the
        /// enum member it is named after.
        /// </summary>
        public static readonly UserLevel NewUser = UserLevel.NewUser;
        public static readonly UserLevel Advanced = UserLevel.Advanced;
        public static readonly UserLevel Expert = UserLevel.Expert;
    }
    #endregion

    #region ViewPaneIDAttribute
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewPaneIDAttribute : Attribute
    {
        public readonly string ID;

        /// <param name="id">Unique identifier.</param>
        public ViewPaneIDAttribute(string id)
        {
            ID = id;
        }
    }
    #endregion
}
