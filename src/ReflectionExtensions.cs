/*
 * Reads and writes instance fields by name through reflection, including non-public fields
 * declared on base types. GetPrivateField walks from the runtime type up the base chain until a
 * field matches. SetPrivateField does the same for each part of a dot-separated path, stepping
 * into each found field's value, then assigns on the object holding the last part.
 */
using System;
using System.Reflection;

namespace ImpresoraFiscal.Hasar._2G
{
    public static class ReflectionExtensions
    {
        public static object GetPrivateField(this object Instance, string FieldName)
        {
            object content;

            #region("Obtenemos el valor del campo")
            Type type = Instance.GetType();
            FieldInfo field = null;
            while (type != null)
            {
                // GetField on a derived type does not return private fields declared on a base
                // type, so each base type is searched in turn.
                field = type.GetField(FieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null) break;
                type = type.BaseType;
            }
            if (field == null)
                throw new FieldAccessException("Field " + FieldName + " was not found on type " + Instance.GetType().ToString());

            content = field.GetValue(Instance);
            #endregion("Obtenemos el valor del campo")

            return content;
        }


        public static void SetPrivateField(this object Instance, string FieldName, object Content)
        {
            object source = Instance;
            object newSource = source;

            #region("Obtenemos el valor del campo")
            Type type = Instance.GetType();
            FieldInfo field = null;
            // Example: "CommandData.ipAddress" reads CommandData from Instance, then sets
            // ipAddress on that value.
            string[] split = FieldName.Split('.');
            foreach (string fields in split)
            {
                // source ends as the owner of the last field, which SetValue needs.
                source = newSource;
                while (type != null)
                {
                    field = type.GetField(fields, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (field != null)
                    {
                        newSource = field.GetValue(source);
                        // A null value leaves no type to look the next part up on.
                        type = newSource?.GetType();
                        break;
                    }
                    type = type.BaseType;
                }
                if (field == null)
                    throw new FieldAccessException("Field " + FieldName + " was not found on type " + Instance.GetType().ToString());
            }

            field.SetValue(source, Content);
            #endregion("Obtenemos el valor del campo")
        }
    }

}
