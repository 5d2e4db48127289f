/*
 * Read-only event argument carrying the identification type that a capture form passes along with
 * its saved records.
 */
using System;
using NCheck.Core.Model;

namespace NCheckBioAttendance.GUI.Forms
{
    public class TypeEventArgs : EventArgs
    {
        private readonly IdentificationType _type;

        public TypeEventArgs(IdentificationType type)
        {
            _type = type;
        }

        public IdentificationType Type => _type;
    }
}
