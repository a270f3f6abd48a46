/*
 * Lets an enum field carry a string through the EnumString attribute. GetString reads it back by
 * reflection on the Api value's field and returns null when the field has none.
 */
using System;
using System.Reflection;

public class EnumString : System.Attribute
{
    private string _value;

    public EnumString(string value)
    {
        _value = value;
    }

    public string value
    {
        get { return _value; }
    }
}

public static class StringEnum
{
    public static string GetString(Api value)
    {
        string output = null;
        Type type = value.GetType();

        FieldInfo fi = type.GetField(value.ToString());
        EnumString[] attrs = fi.GetCustomAttributes(typeof(EnumString), false) as EnumString[];

        if (attrs.Length > 0)
        {
            output = attrs[0].value;
        }

        return output;
    }
}
