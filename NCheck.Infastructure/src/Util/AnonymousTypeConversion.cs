/*
 * Builds objects from data records by reflection, copying each column into the public property of
 * the same name on a new T. The list overload does this for every record and keeps their order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace NCheck.Infastructure.Util
{
    public static class AnonymousTypeConversion
    {
        /// <summary>
        /// T needs a public parameterless constructor. A column with no property of the same name
        /// is skipped.
        /// </summary>
        public static T ConvertTo<T>(this DbDataRecord record) 
        {  
            T result = Activator.CreateInstance<T>();

            for (int i = 0; i < record.FieldCount; i++) 
            {  
                // GetProperty matches the column name exactly, including case.
                PropertyInfo info = result.GetType().GetProperty(record.GetName(i)); 
                if (info == null)
                    continue;
                // DateTime columns are handled on their own so that a DateTime? property can
                // receive null.
                if (record.GetFieldType(i) == typeof(DateTime))
                {
                    if (info.PropertyType == typeof(DateTime?))
                    {
                        if (record.GetValue(i) == DBNull.Value)
                            info.SetValue(result, null, null);
                        else
                        {
                            DateTime d = (DateTime)record.GetValue(i);
                            // DateTime.MinValue counts as missing: a value of 0001-01-01 becomes
                            // null on a DateTime? property.
                            if (d == DateTime.MinValue)
                                info.SetValue(result, null, null);
                            else
                                info.SetValue(result, d, null);
                        }
                    }
                    else
                    {
                        if (record.GetValue(i) == DBNull.Value)
                            info.SetValue(result, default(T), null);
                        else
                            info.SetValue(result, record.GetValue(i), null);
                    }
                }
                else if (info.PropertyType == record.GetFieldType(i) || Nullable.GetUnderlyingType(info.PropertyType) == record.GetFieldType(i)) 
                    if (record.GetValue(i) == DBNull.Value)
                        info.SetValue(result, default(T), null);
                    else
                        info.SetValue(result, record.GetValue(i), null);
            } 
            
            return result; 
        }

        public static List<T> ConvertTo<T>(this List<DbDataRecord> list)
        {
            List<T> result = Activator.CreateInstance<List<T>>();
            // Each record becomes a separate new T. A null list throws here.
            list.ForEach(rec => result.Add(rec.ConvertTo<T>()));  
            return result;
        }       
    }
}
