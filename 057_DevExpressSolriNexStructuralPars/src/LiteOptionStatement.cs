/*
 * Represents an option statement as a leaf element that holds two enum settings, a state and a
 * type. Cloning copies both settings after the base data. Persistence writes each setting as one
 * byte after the base data, so ReadData must read them in the same order that WriteData wrote
 * them. The element has no children, so visiting, child enumeration and child replacement are all
 * empty.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteOptionStatement : LiteStatement
    {
        OptionState _State;
        /// <summary>
        /// An instance built with the parameterless constructor starts with type Strict and the
        /// default OptionState value; cloning or ReadData later overwrite both.
        /// </summary>
        OptionType _Type = OptionType.Strict;

        public LiteOptionStatement()
        {
        }

        public LiteOptionStatement(OptionState state, OptionType type)
        {
            _State = state;
            _Type = type;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another element type still contributes its base data but leaves both
            // option fields as they were.
            if (!(source is LiteOptionStatement)) return;
            LiteOptionStatement typed = (LiteOptionStatement)source;
            _State = typed._State;
            _Type = typed._Type;
        }

        #region IPersistence Members

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // Each setting is stored as a single byte, so only enum values that fit in a byte
            // survive a write and a read.
            _State = (OptionState)reader.ReadByte();
            _Type = (OptionType)reader.ReadByte();
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write((byte)_State);
            writer.Write((byte)_Type);
        }

        #endregion

        protected override void Accept(IElementVisitor visitor)
        {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteOptionStatement result = new LiteOptionStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.OptionStatement; }
        }

        public override int ImageIndex
        {
            get { return 86; }
        }

        public OptionState State
        {
            get { return _State; }
            set
            {
                _State = value;
            }
        }

        public OptionType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
            }
        }
    }
}
