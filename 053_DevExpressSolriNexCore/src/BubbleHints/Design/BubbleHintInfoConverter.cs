/*
 * Lets BubbleHintInfo values expand in a property grid, and lets code serialization rebuild them
 * with a call to their parameterless constructor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace DevExpress.SolriNex.Core.BubbleHints.Design
{
    public class BubbleHintInfoConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext aContext, Type aDestinationType)
        {
            if (aDestinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(aContext, aDestinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext aContext, CultureInfo aCulture, object aValue, Type aDestinationType)
        {
            if (aDestinationType == typeof(InstanceDescriptor))
            {
                ConstructorInfo constructor = typeof(BubbleHintInfo).GetConstructor(new Type[]{});
                BubbleHintInfo hintInfo = (BubbleHintInfo)aValue;
                // The descriptor carries no arguments and is marked incomplete. The serializer
                // then writes the value's settings as separate property assignments, not in the
                // constructor call.
                return new InstanceDescriptor(constructor, null, false);
            }
            return base.ConvertTo(aContext, aCulture, aValue, aDestinationType);
        }
    }
}
