/*
 * Attribute that carries display text for enum members, with helpers that read that text, list
 * every value of an enum type paired with its text, and turn a text back into its value. Members
 * without the attribute use their own name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Utility
{
    public sealed class Description : Attribute
    {
        public Description(String value)
        {
            Text = value;
        }

        public String Text { get; private set; }

        public static string GetAttribute(Enum e)
        {
            // Looks the member up by its name, so e must be a single named member for a field to
            // be found.
            var field = e.GetType()
                .GetField(e.ToString());

            var descs = (Description[])field
                .GetCustomAttributes(typeof(Description), false);

            return descs.Length > 0 ? descs[0].Text : e.ToString();
        }

        public static System.Collections.IList ToList(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            var itemList = new System.Collections.ArrayList();
            var array = Enum.GetValues(type);

            foreach (Enum e in array)
            {
                itemList.Add(new System.Collections.DictionaryEntry(e, GetAttribute(e)));
            }

            return itemList;
        }

        public static Enum FindByDescription(string description, Type type)
        {
            System.Collections.IList valuesList = Description.ToList(type);

            foreach (System.Collections.DictionaryEntry pair in valuesList)
            {
                // Uses a case-sensitive exact match. The first value with that text wins, and null
                // is returned when no value has it.
                if (description.Equals(pair.Value))
                {
                    return (Enum)pair.Key;
                }
            }

            return null;
        }
    }
}
