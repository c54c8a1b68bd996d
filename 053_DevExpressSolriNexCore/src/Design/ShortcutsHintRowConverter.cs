/*
 * Lets code serialization recreate a ShortcutsHintRow through its parameterless constructor, and
 * leaves other conversions to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace DevExpress.SolriNex.Core.Design
{
    public class ShortcutsHintRowConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                ConstructorInfo constructor = typeof(ShortcutsHintRow).GetConstructor(new Type[] {});
                // The empty argument array matches the empty constructor signature. With
                // isComplete set to false, the row's property values are written as separate
                // assignments after it is constructed.
                return new InstanceDescriptor(constructor, new object[] {}, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
