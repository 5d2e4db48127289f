/*
 * Groups parallel lists of binding attributes, headers and value types with the name of a date
 * column.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace NCheckBioAttendance.Shared
{
    public struct DataMember
    {
        public List<string> ColumnBindingAttributes;
        public List<string> Headers;
        public List<Type> ValueTypes;
        public string DateColumn;
    }
}
