/*
 * Lists the contexts a template may apply in, numbered in sequence; Unknown is zero, so an
 * unassigned value reads as Unknown.
 */
namespace CR_Training
{
    public enum TemplateContext
    {
        Unknown = 0,
        TypeDeclarations = 1,
        NestedTypesAndMembers = 2,
        InterfaceMembersOnly = 3,
        Parameters = 4,
        Expressions = 5,
        Statements = 6,
        MultiLineSelection = 7,
        LineFragmentSelection = 8,
        CamelCase = 9,
        AtStartOfNode = 10,
        AtRegion = 11,
        WcfConfig = 12,
        Xaml = 13,
        Html = 14
    }
}
