/*
 * Represents the Finally block of a Basic Try statement. BeforeParse closes a still-open Try or
 * Catch context by reading its block end and moving to the parent. Parse can then open Finally as
 * its own context and consume the keyword.
 */
using System;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;

using EnvDTE;
using EnvDTE80;

using DevExpress.SolriNex.StructuralParser;
using Parser = DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
    public class Finally : Parser.Finally
    {
        public Finally()
            : base()
        { }
        /// <summary>
        /// This constructor does not chain to this(); it always marks a block and adds the given
        /// nodes.
        /// </summary>
        public Finally(LanguageElementCollection nodes)
        {
            _HasBlock = true;
            AddNodes(nodes);
        }

        public override void BeforeParse(ParseData data)
        {
            // Without this step a Finally that follows a Catch would nest inside it instead of
            // becoming its sibling.
            if ((data.Context is Try) || (data.Context is Catch))
            {
                (data.Context as DelimiterCapableBlock).ReadBlockEnd(data);
                data.GotoParent();
            }
        }

        public override void Parse(ParseData data)
        {
            data.SetContext(this);

            _HasBlock = true;

            data.Dequeue(); // Progress beyond the keyword...            
        }

        public override string ToString()
        {
            return "Finally";
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Finally clone = new Finally();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
