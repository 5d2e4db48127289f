/*
 * Event argument that wraps a single Neurotec image in a read-write property; it holds whatever
 * reference is assigned, including null.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NImageEventArgs : EventArgs
    {
        private Neurotec.Images.NImage image;
        public Neurotec.Images.NImage Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return image; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { image = value; }
        }
    }
}
