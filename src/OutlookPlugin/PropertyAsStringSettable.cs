/*
 * Sets a property of an MPropertyAsStringSettable object by name from text, converting the string
 * with that property's TypeConverter before assigning it.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookPlugin
{
    using System.ComponentModel;

    public static class PropertyAsStringSettable
    {
        public static void SetPropertyAsString(this MPropertyAsStringSettable self, string propertyName, string value)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(self)[propertyName];
            // An unknown property name throws NullReferenceException.
            if (pd == null) { throw new NullReferenceException(); }
            pd.SetValue(self, pd.Converter.ConvertFrom(value));
        }
    }
}
