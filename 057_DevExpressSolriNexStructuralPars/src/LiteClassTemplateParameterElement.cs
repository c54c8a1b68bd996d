/*
 * A template parameter whose only addition to LiteTemplateParameterElement is the
 * ClassTemplateParameter element type. Cloning builds a fresh instance and copies the data through
 * the inherited CloneDataFrom. Serialization writes and reads only the base data, so the binary
 * format matches the base type's.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable()]
    internal class LiteClassTemplateParameterElement : LiteTemplateParameterElement, IClassTemplateParameter
    {
        #region LiteClassTemplateParameterElement()
        /// <summary>
        /// Clone uses this constructor to get an empty instance before copying data into it.
        /// </summary>
        public LiteClassTemplateParameterElement() 
        {
        }
        #endregion
        #region LiteClassTemplateParameterElement(string name, LiteExpression defaultValue)
        public LiteClassTemplateParameterElement(string name, LiteExpression defaultValue)
            : base(name, defaultValue)
        {
        }
        #endregion

        #region Clone(ElementCloneOptions options)
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creates an instance of this exact type so the clone keeps the ClassTemplateParameter
            // element type, then fills it from this element.
            LiteClassTemplateParameterElement clone = new LiteClassTemplateParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        #endregion

        #region WriteData(System.IO.BinaryWriter writer)
        /// <summary>
        /// Adds no fields of its own. If fields are ever added, ReadData must read them in the same
        /// order they are written here.
        /// </summary>
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        #endregion
        #region ReadData(System.IO.BinaryReader reader)
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #endregion

        #region Properties

        #region ElementType
        /// <summary>
        /// This fixed value is what tells this parameter kind apart from the other template
        /// parameter classes.
        /// </summary>
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.ClassTemplateParameter;
            }
        }
        #endregion
        
        #endregion
    }
}
